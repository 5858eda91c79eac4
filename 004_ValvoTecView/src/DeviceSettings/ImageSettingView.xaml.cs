/*
 * Keeps the channel drop-down of the image settings window in step with its select-all box and
 * with the summary text shown in its header. The select-all handler sets every channel check item,
 * and the per-item handler builds the summary and sets the select-all box to match. The two flags
 * stop each handler from undoing the other when its change triggers the other handler. The summary
 * is bound as a literal through the CopyComboBoxConverter resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.DeviceSettings;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///     Interaction logic for ImageSettingView.xaml
    /// </summary>
    public partial class ImageSettingView : BaseWindow
    {
        /// <summary>
        /// While false, the next select-all call only sets it back to true and leaves the channel
        /// items as they are.
        /// </summary>
        private bool _updateAllCheckBoxes = true;
        /// <summary>
        /// While false, CheckBox_Checked does nothing, so channel changes made by select-all do not
        /// rebuild the text for every item.
        /// </summary>
        private bool _updateCheckBox = true;

        public ImageSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The preview is drawn on the panel's window: its handle goes to the view model.
        /// </summary>
        private void PreviewHost_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            (DataContext as ValvoTec.Core.ViewModel.IImageSettingViewModel)?.HandleReadyCommand.Execute(previewPanel.Handle);
        }

        #region capture
        /// <summary>
        /// Any selection snaps back to index 0, so clicking an entry never changes what the box
        /// shows as selected.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ComboBox)sender).SelectedIndex = 0;
        }

        private void SetComboBoxText(String text)
        {
            var b = new System.Windows.Data.Binding();
            b.Source = text;
            b.Converter = (System.Windows.Data.IValueConverter)Resources["CopyComboBoxConverter"];
            // The label shows whatever the converter makes from the string, so the AllChannels and
            // NoChannels strings depend on that resource.
            ComboBoxText.SetBinding(ContentProperty, b);
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_updateAllCheckBoxes)
            {
                var selectAllCheckBox = (CheckBox)sender;
                foreach (var item in ChannelComboBox.Items)
                {
                    // The type test is exact, so only CheckItem<Channel> items are counted and
                    // other entries are skipped.
                    if (item.GetType() == typeof(CheckItem<Channel>))
                    {
                        var checkItemAux = (CheckItem<Channel>)item;
                        _updateCheckBox = false;
                        checkItemAux.IsChecked = selectAllCheckBox.IsChecked == true;
                    }
                }
                _updateCheckBox = true;
                // The label is set once after the loop rather than once per item.
                SetComboBoxText(selectAllCheckBox.IsChecked == true ? "AllChannels" : "NoChannels");
            }
            else
                _updateAllCheckBoxes = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_updateCheckBox)
            {
                var count = 0;
                var text = "";
                var firstText = false;
                // allSelected stays true only if no channel item is unchecked, which includes the
                // case with no channel items.
                var allSelected = true;
                foreach (var item in ChannelComboBox.Items)
                {
                    if (item.GetType() != typeof(CheckItem<Channel>))
                        continue;

                    var checkItemAux = (CheckItem<Channel>)item;
                    // The text is built from the first checked name at the second checked item; with
                    // channels A and B checked it becomes "A, ...".
                    if (firstText && checkItemAux.IsChecked && count == 1)
                    {
                        text = text + ", ...";
                        count++;
                    }else if (checkItemAux.IsChecked && count == 0)
                    {
                        text = checkItemAux.Content.Name;
                        count++;
                        firstText = true;
                    }
                    else if (!checkItemAux.IsChecked) 
                        allSelected = false;
                }
                // All selected wins over the built text: with A, B and C all checked the label is
                // AllChannels, not "A, ...". With only B checked it is just B.
                if (allSelected)
                    text = "AllChannels"; 
                else if(!firstText)
                    text = "NoChannels";
                SetComboBoxText(text);

                // The flag is cleared only when the box will really change, because an unchanged
                // value raises no event that could reset it.
                if (SelectAllCheckBox.IsChecked != allSelected)
                    _updateAllCheckBoxes = false;

                SelectAllCheckBox.IsChecked = allSelected;
            }
        }

        #endregion
    }
}
