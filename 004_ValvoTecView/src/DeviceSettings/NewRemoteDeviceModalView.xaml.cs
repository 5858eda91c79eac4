/*
 * Limits typed input in the new remote device dialog to digits, with an extra length limit for
 * IntegerUpDown fields.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;
using Xceed.Wpf.Toolkit;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///     Interaction logic for NewRemoteDeviceModalView.xaml
    /// </summary>
    public partial class NewRemoteDeviceModalView : BaseWindow
    {
        public NewRemoteDeviceModalView()
        {
            InitializeComponent();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any non-digit, so text containing one is marked handled and
            // rejected.
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        ///     Trata o preventDefault dos campos de inteiros
        /// </summary>
        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Length is only counted for IntegerUpDown senders; other senders get only the
            // character check.
            var lenght = 0;
            if (sender is IntegerUpDown)
                lenght = ((IntegerUpDown)sender).Text.Length + e.Text.Length;
            // 14 existing characters plus 2 typed gives 16, which is over 15 and is rejected.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || lenght > 15;
        }
    }
}
