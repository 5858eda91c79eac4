/*
 * Code-behind for the alarm filter dialog. It copies list selections into the
 * AlarmFilterModalViewModel held in DataContext. It ties the start and end date pickers together
 * so each one bounds the other. It screens typed and pasted date text. Each selection change
 * rebuilds the chosen dictionary from the list's selected key/value pairs, so the view model
 * always gets a fresh snapshot rather than incremental edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.Alarms;

namespace ValvoTec.View.Alarms
{
    /// <summary>
    /// Interaction logic for AlarmFilterModalView.xaml
    /// </summary>
    public partial class AlarmFilterModalView : BaseWindow
    {
        public AlarmFilterModalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The items chosen in a list narrow the filter; none chosen in the status or type list
        /// leaves all of them.
        /// </summary>
        private void FilterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without the expected view model in DataContext, selection changes are dropped
            // silently.
            if (!(DataContext is AlarmFilterModalViewModel viewModel))
                return;
            var chosen = ((ListBox)sender).SelectedItems.Cast<KeyValuePair<string, object>>().ToDictionary(k => k.Key, k => k.Value);
            // Any list other than StatusList or TypesList is treated as the device list. An empty
            // device selection gives an empty dictionary, while an empty status or type selection
            // gives a new copy of the full Status or Types dictionary.
            if (sender == StatusList)
                viewModel.StatusSelected = chosen.Count > 0 ? chosen : new Dictionary<string, object>(viewModel.Status);
            else if (sender == TypesList)
                viewModel.TypesSelected = chosen.Count > 0 ? chosen : new Dictionary<string, object>(viewModel.Types);
            else
                viewModel.DevicesSelected = chosen;
        }

        private void EndDate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Clearing the end date lifts the start picker's cap back to DateTime.MaxValue;
            // setting it stops a start date later than the end.
            this.StartDatePicker.MaxDate = this.EndDatePicker.Value.HasValue ? this.EndDatePicker.Value.Value : DateTime.MaxValue;
        }

        private void StartDate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Mirror of the end-date handler: clearing the start date drops the end picker's floor
            // to DateTime.MinValue.
            this.EndDatePicker.MinDate = this.StartDatePicker.Value.HasValue ? this.StartDatePicker.Value.Value : DateTime.MinValue;
        }

        private void DatePicker_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Any paste that carries no string data is cancelled outright.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!DateTimePickerHelper.IsTextAllowed(text)) e.CancelCommand();
                // Disallow paste if text is more than 30 characters.
                if (sender is Xceed.Wpf.Toolkit.DateTimePicker && text != null && !String.IsNullOrWhiteSpace(text))
                {
                    // Example: a field already holding 25 characters cannot take a 6-character
                    // paste, since 31 exceeds 30.
                    if (((Xceed.Wpf.Toolkit.DateTimePicker)sender).Text.Length + text.Length > 30) e.CancelCommand();
                }

            }
            else e.CancelCommand();
        }

        private void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Get the length of the text.
            int length = 0;
            if (sender is Xceed.Wpf.Toolkit.DateTimePicker)
            {
                // For any other sender the length stays 0, so only the helper's character check
                // applies.
                length = ((Xceed.Wpf.Toolkit.DateTimePicker)sender).Text.Length + e.Text.Length;
            }
            // Example: with 30 characters in the field, one more typed character gives 31 and the
            // input is swallowed.
            e.Handled = !DateTimePickerHelper.IsTextAllowed(e.Text) || length > 30;
        }
    }
}
