/*
 * Exports a WPF DataGrid to a UTF-8 CSV file by way of the clipboard. Column headers are swapped
 * for localized text and all cells are copied with headers. The clipboard's comma-separated text
 * is written to the file, then the original headers are restored and the cells unselected.
 */
using NLog;
using ValvoTec.View.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvoTec.View
{
    public class LocalizedCsvExporter
    {
        #region Fields
        private DataGrid _dataGrid;
        private CSVLocalizationProvider _provider;
        /// <summary>
        /// Each column's original header text, in column order, for RestoreHeaders.
        /// </summary>
        private List<string> _headersBackup = new List<string>();
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        #endregion Fields

        #region Constructors
        public LocalizedCsvExporter(DataGrid dataGrid, CSVLocalizationProvider provider)
        {
            _dataGrid = dataGrid;
            _provider = provider;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Headers are localized before the copy so the CSV carries them, and restored afterwards.
        /// A failure reading the clipboard or writing the file is logged, and the headers are still
        /// restored.
        /// </summary>
        public void ExportToCsv(string filename)
        {
            ToLocalizeHeaders();
            _dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            _dataGrid.SelectAllCells();
            // The copy puts the selected cells, headers included, on the clipboard, where GetData
            // reads them back in CSV format.
            ApplicationCommands.Copy.Execute(null, _dataGrid);
            try
            {
                String result = (string)Clipboard.GetData(DataFormats.CommaSeparatedValue);
                // The file chosen in the save dialog is replaced.
                StreamWriter file = new StreamWriter(new FileStream(filename, FileMode.Create, FileAccess.ReadWrite), Encoding.UTF8);
                file.WriteLine(result);
                Clipboard.Clear();
                file.Close();
            }
            catch (Exception exp)
            {
                logger.Error(exp, "Log export failure");
            }
            RestoreHeaders();
            _dataGrid.UnselectAllCells();
        }
        /// <summary>
        /// Each header's ToString text is both the backup and the key passed to the provider, with
        /// DefaultThreadCurrentCulture.
        /// </summary>
        private void ToLocalizeHeaders()
        {
            _headersBackup.Clear();
            foreach (var col in _dataGrid.Columns)
            {
                String unlocalized = col.Header.ToString();
                _headersBackup.Add(unlocalized);
                col.Header = _provider.GetLocalizedObject(unlocalized, null, CultureInfo.DefaultThreadCurrentCulture);
            }
        }
        /// <summary>
        /// Restores by index, so the grid must have the same columns in the same order as when the
        /// backup was taken.
        /// </summary>
        public void RestoreHeaders()
        {
            for (int i = 0; i < _headersBackup.Count; i++)
            {
                _dataGrid.Columns[i].Header = _headersBackup[i];
            }
        }

        #endregion Methods
    }
}
