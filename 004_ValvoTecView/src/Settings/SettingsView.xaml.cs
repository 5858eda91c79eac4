namespace ValvoTec.View.Settings
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;

    using ValvoTec.Core;
    using ValvoTec.Core.Utils;
    using ValvoTec.Core.ViewModel;
    using ValvoTec.View.Helpers;

    using Xceed.Wpf.Toolkit;
    using Xceed.Wpf.Toolkit.Primitives;

    /// <summary>
    /// Interaction logic for SettingsView.xaml.
    /// </summary>
    public partial class SettingsView : UserControl, ITabView
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsView" /> class.
        /// </summary>
        public SettingsView()
        {
            this.InitializeComponent();
            this.Icon = "../Images/icon-settings.png";
            this.Title = "SettingsWindowTitle";
            // The panel has its own row below the login controls, so showing it covers nothing.
            uniqueAccountPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Handles the RequestNavigate event of the Hyperlink control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RequestNavigateEventArgs"/> instance containing the event data.</param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // On .NET Framework, Process.Start uses the shell, so a URL opens in the default
            // browser.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the DateTimeUpDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void DateUpDown_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int totalLen = 0;
            // Only a DateTimeUpDown sender gets a length check; for any other sender totalLen
            // stays 0 and only the character filter applies.
            if (sender is DateTimeUpDown) totalLen = ((DateTimeUpDown) sender).Text.Length + e.Text.Length;
            e.Handled = !DateTimePickerHelper.IsTextAllowed(e.Text) || totalLen > 30;
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the Integer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int totalLen = 0;
            if (sender is IntegerUpDown) totalLen = ((IntegerUpDown)sender).Text.Length + e.Text.Length;
            // The length counts the current text plus the typed text, e.g. 14 characters plus 2
            // typed gives 16, which is rejected.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || totalLen>15;
        }

        /// <summary>
        /// Handles the GotKeyboardFocus event of the PasswordTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void PasswordTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selects all only when focus arrives by Tab, so a mouse click keeps its caret
            // position.
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                ((PasswordBox)sender).SelectAll();
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the TabControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void SmtpPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ISettingsWindowViewModel)DataContext).SmtpPassword = ((PasswordBox)sender).Password;
        }

        private void PasswordCloud_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ISettingsWindowViewModel)DataContext).PasswordCloud = ((PasswordBox)sender).Password;
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A hard cast: a null DataContext passes through and is caught below, but a
            // DataContext of any other type throws here.
            var vm = (ISettingsWindowViewModel)this.DataContext;

            if (vm != null)
            {
                // SelectionChanged is a bubbling routed event, so selection changes in the Network
                // tab's DataGrid also reach this handler; it therefore checks the view model's tab
                // index.
                if (vm.SelectedTabIndex == (int)TabTypesEnum.SystemInformation)
                {
                    this.scrollbar.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    // Runs each time the tab is selected, so the information is fetched again on
                    // every visit.
                    vm.GetInformations.Execute(null);
                }
                else
                {
                    this.scrollbar.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
            }
        }

        /// <summary>
        /// Handles the PreviewTextInput event of IPs.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void IPv4_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // ApplyIPv4Mask returning false blocks the typed text.
            e.Handled = !NetworkUtils.ApplyIPv4Mask((TextBox)sender, e.Text);
        }

        /// <summary>
        /// The IPs fields PreviewTextInput.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void NetWorkInterfaceIp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !NetworkUtils.ApplyIPv4Mask((TextBox)sender, e.Text);
        }

    }
}
