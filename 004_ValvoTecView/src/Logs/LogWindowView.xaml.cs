using System.Windows.Controls;
using ValvoTec.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using ValvoTec.Core.ViewModel;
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
            // Every event type is searched until the user picks some.
            EventTypesList.Loaded += (s, e) => EventTypesList.SelectAll();
        }

        /// <summary>
        /// The types picked in the list are the ones the search keeps.
        /// </summary>
        private void EventTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is ILogWindowViewModel viewModel)
                viewModel.EventsTypeSelected = EventTypesList.SelectedItems.Cast<KeyValuePair<string, object>>().ToDictionary(p => p.Key, p => p.Value);
        }
    }
}
