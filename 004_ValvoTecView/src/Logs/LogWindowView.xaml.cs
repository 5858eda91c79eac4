using System.Windows.Controls;
using ValvoTec.Core;
using System;
using ValvoTec.View.Localization;

namespace ValvoTec.View.Logs
{
    /// <summary>
    /// Log tab: the system's log and a device's log, each searched by dates.
    /// </summary>
    public partial class LogWindowView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public LogWindowView()
        {
            InitializeComponent();
            Icon = "../Images/icon-log.png";
            Title = "LogWindowTitle";
            // The export writes the grid as shown, with its headers translated.
            ExportButton.CommandParameter = new Action<string>(file => new LocalizedCsvExporter(LogsGrid, new CSVLocalizationProvider()).ExportToCsv(file));
        }
    }
}
