/*
 * Code-behind for a modal window that keeps a multi-select channel drop-down in step. The
 * drop-down has three parts: a select-all check box, the CheckItem<Channel> entries in
 * ChannelComboBox, and a summary label set through SetComboBoxText. The select-all handler and the
 * per-channel handler change each other's check boxes, and the two bool flags stop each from
 * redoing the other's work. The combo box's own selection stays on its first entry, and typed
 * numeric input is filtered before it reaches the text.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ValvoTec.View.Styles;
using Xceed.Wpf.Toolkit;
using ValvoTec.View.Helpers;

namespace ValvoTec.View.DeviceSettings
{
    public partial class PtzControlConfigModalView : BaseWindow
    {
        /// <summary>
        /// Made false only when CheckBox_Checked itself changes SelectAllCheckBox, so the
        /// SelectAllCheckBox_Checked call this raises skips pushing values to every channel and
        /// just sets the flag back to true.
        /// </summary>
        private bool _updateAllCheckBoxes = true;
        /// <summary>
        /// Cleared while SelectAllCheckBox_Checked writes IsChecked on each channel item, so
        /// CheckBox_Checked calls raised by those writes do no work and the summary is set once at
        /// the end.
        /// </summary>
        private bool _updateCheckBox = true;

        public PtzControlConfigModalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the index back to 0 keeps the first entry shown, whatever entry the user picks.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ComboBox)sender).SelectedIndex = 0;
        }
        private void SetComboBoxText(string text)
        {
            Binding dataBinding = new Binding();
            dataBinding.Source = text;
            dataBinding.Converter = (IValueConverter)this.Resources["LocalizationToValue"];
            ComboBoxText.SetBinding(ContentProperty, dataBinding);
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_updateAllCheckBoxes)
            {
                CheckBox mainCheckBox = (CheckBox)sender;

                foreach (var item in ChannelComboBox.Items)
                {
                    // The exact type comparison skips any entry that is not a CheckItem<Channel>,
                    // including subclasses.
                    if (item.GetType() == typeof(CheckItem<Channel>))
                    {
                        var currentCheckbox = (CheckItem<Channel>)item;
                        _updateCheckBox = false;
                        currentCheckbox.IsChecked = mainCheckBox.IsChecked == true;
                    }
                }
                _updateCheckBox = true;

                SetComboBoxText(mainCheckBox.IsChecked == true ? "AllChannels" : "NoChannels");
            }
            else
            {
                _updateAllCheckBoxes = true;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_updateCheckBox)
            {
                CheckBox currentCheckbox = (CheckBox)sender;
                int check = 0;
                string text = "";
                bool foundHeadChannel = false;
                bool allChannels = true;
                foreach (var item in ChannelComboBox.Items)
                {
                    if (item.GetType() == typeof(CheckItem<Channel>))
                    {
                        var x = (CheckItem<Channel>)item;
                        // Worked example with A checked, B checked and C unchecked: A takes the
                        // next branch (text "A", check 1), B takes this one (text "A, ...", check
                        // 2), C sets allChannels false. Once check is 2, later checked items match
                        // no branch.
                        if (foundHeadChannel && x.IsChecked && check == 1)
                        {
                            text += ", ...";
                            check++;
                        }
                        else if (x.IsChecked && check == 0)
                        {
                            text = x.Content.Name;
                            check++;
                            foundHeadChannel = true;
                        }
                        else if (!x.IsChecked)
                        {
                            allChannels = false;
                        }
                    }
                }

                // With no CheckItem<Channel> entries at all, allChannels stays true, so the label
                // reads AllChannels.
                if (allChannels)
                {
                    text = "AllChannels";
                }
                else if (!foundHeadChannel)
                {
                    text = "NoChannels";
                }
                SetComboBoxText(text);

                // The flag is set only on a real change, because assigning the current IsChecked
                // value raises no event and the flag would then stay false and swallow the next
                // user click on the select-all box.
                if (SelectAllCheckBox.IsChecked != allChannels)
                {
                    _updateAllCheckBoxes = false;
                }
                SelectAllCheckBox.IsChecked = allChannels;
            }
        }

        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int textLength = 0;
            if (sender is IntegerUpDown)
            {
                textLength = ((IntegerUpDown)sender).Text.Length + e.Text.Length;
            }

            // The keystroke is rejected if NumericHelper disallows it or the total length would
            // pass 15. For example, 14 existing characters plus 2 typed gives 16 and is refused.
            // Senders other than IntegerUpDown get only the character check.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || textLength > 15;
        }
    }
}
