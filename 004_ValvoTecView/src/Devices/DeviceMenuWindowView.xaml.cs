/*
 * Filters what the user can type or paste into this window's input fields. Each preview text input
 * handler marks the event handled when the typed characters fail that field's character pattern,
 * and marking it handled stops the text from reaching the control. Each paste handler cancels the
 * paste when the clipboard holds no string, or holds blank text or text outside the same pattern.
 * The focus handlers select the existing text so that new input replaces it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;
using Xceed.Wpf.Toolkit.Core.Input;
using Xceed.Wpf.Toolkit.Primitives;

namespace ValvoTec.View.Devices
{
    /// <summary>
    /// Interaction logic for DeviceMenuWindowView.xaml
    /// </summary>
    public partial class DeviceMenuWindowView : BaseWindow
    {
        public DeviceMenuWindowView()
        {
            InitializeComponent();
        }

        #region Prevent unwanted or invalid input

        /// <summary>
        /// Each pattern is anchored at both ends and needs at least one character, so the whole
        /// string must consist only of the listed characters, and an empty string never matches.
        /// </summary>
        private readonly Regex _nameRegex = new Regex("^[-0-9A-Za-z_+.!@%&()]+$");
        private readonly Regex _serialNumberRegex = new Regex("^[-0-9A-Za-z.]+$");
        private readonly Regex _ipRegex = new Regex("^[-0-9A-Za-z.:]+$");
        /// <summary>
        /// Returns true when the text is not made up only of ASCII digits: "12" gives false and
        /// "1a" gives true. Callers treat true as the reason to block the input.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            var regex = new Regex("^[0-9]+$");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Typing "7" passes through, while "x" or "-" is swallowed, so the box accepts digits
        /// only.
        /// </summary>
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Places the caret after the last character with nothing selected, so new typing appends
        /// to the loaded name.
        /// </summary>
        private void deviceName_Loaded(object sender, RoutedEventArgs e)
        {
            deviceName.Select(deviceName.Text.Length, 0);
        }

        private void DeviceName_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The check runs on each composition, so a typed space is refused because space is not
            // in the name pattern.
            e.Handled = !_nameRegex.IsMatch(e.Text);
        }

        private void IpAddress_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !_ipRegex.IsMatch(e.Text);
        }

        private void SelectAllText(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox tb)
                tb.SelectAll();
        }

        private void SelectAllPassword(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox tb)
                tb.SelectAll();
        }

        /// <summary>
        /// Caps the total at 15 characters: typing "5" into a box that already shows 15 characters
        /// makes 16 and is blocked. For any sender other than IntegerUpDown the length stays 0, so
        /// only the NumericHelper check applies.
        /// </summary>
        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int textlen = 0;
            //Set max length for the text in case of manually entering characters
            if (sender is Xceed.Wpf.Toolkit.IntegerUpDown)
            {
                textlen = ((Xceed.Wpf.Toolkit.IntegerUpDown)sender).Text.Length + e.Text.Length;
            }
            e.Handled = !(NumericHelper.IsTextAllowed(e.Text) && textlen <= 15);
        }

        /// <summary>
        /// The whole pasted text must fit the name pattern, so "Pump 1" is cancelled because of its
        /// space. Non-text data is always refused.
        /// </summary>
        private void DeviceName_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.DataObject.GetDataPresent(typeof(string));

            if (isText)
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // Copied text would be valid
                if (string.IsNullOrWhiteSpace(text) || !_nameRegex.IsMatch(text))
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Follows the same rule as the name paste but uses the address pattern, which adds colons
        /// and drops the name pattern's symbols.
        /// </summary>
        private void DeviceAddress_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.DataObject.GetDataPresent(typeof(string));

            if (isText)
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // Copied text would be valid
                if (string.IsNullOrWhiteSpace(text) || !_ipRegex.IsMatch(text))
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Follows the same rule using the serial pattern, which allows only letters, digits,
        /// hyphens and dots.
        /// </summary>
        private void SerialNumber_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.DataObject.GetDataPresent(typeof(string));

            if (isText)
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // Copied text would be valid
                if (string.IsNullOrWhiteSpace(text) || !_serialNumberRegex.IsMatch(text))
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void SerialNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !_serialNumberRegex.IsMatch(e.Text);
        }

        /// <summary>
        /// The Space key is marked handled at key-down level, in addition to the serial pattern's
        /// check on typed text.
        /// </summary>
        private void SerialNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;

            base.OnPreviewKeyDown(e);
        }

        #endregion
    }
}
