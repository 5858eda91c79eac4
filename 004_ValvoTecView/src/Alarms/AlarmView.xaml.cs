/*
 * Alarm tab view that plugs into the tab host through ITabView. The constructor gives it an icon
 * path and a title string. Checking a status radio button looks up a localized message keyed by
 * that button's name. It then runs the save command with that message.
 */
using NLog;
using ValvoTec.Core;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Alarms
{
	/// <summary>
	/// Interaction logic for AlarmView.xaml
	/// </summary>
	public partial class AlarmView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }
        public AlarmView()
        {
            InitializeComponent();
            Icon = "../Images/icon-alarm.png";
            Title = "AlarmWindowTitle";
        }

        /// <summary>
        /// Explicit interface member that forwards straight to the control's own DataContext, so
        /// the tab host can set the view model through ITabView.
        /// </summary>
        object ITabView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        private void Option_OnChecked(object sender, RoutedEventArgs e)
        {
            RadioButton changeActionButton = sender as RadioButton;
            String description = "";
            // A new converter is built on each check. It reads messages from the Logs strings
            // resource and is called directly instead of through a binding.
            LocalizationToValue localization = new LocalizationToValue { FileName = @"Localization\Logs\Strings" };
            switch (changeActionButton.Name)
            {
                case "IgnoredOption":
                    description = ((String)localization.Convert("IgnoredMessage", typeof(String), null, CultureInfo.CurrentCulture));
                    break;
                case "AnalysingOption":
                    description = ((String)localization.Convert("AnalysingMessage", typeof(String), null, CultureInfo.CurrentCulture));
                    break;
                case "VerifiedOption":
                    description = ((String)localization.Convert("VerifiedMessage", typeof(String), null, CultureInfo.CurrentCulture));
                    break;
                case "FalseOption":
                    description = ((String)localization.Convert("FalseMessage", typeof(String), null, CultureInfo.CurrentCulture));
                    break;
                case "PendingOption":
                    description = ((String)localization.Convert("PendingMessage", typeof(String), null, CultureInfo.CurrentCulture));
                    break;
            }
            // A button whose name is not listed still triggers the save, with an empty description
            // as the command parameter.
            SaveCommand.Command.Execute(description);
        }
    }
}
