/*
 * Code-behind for a modal playback wizard that keeps the end picker within one day after the start
 * picker and filters what can be typed or pasted into the date pickers. Each start change parses
 * the start text with the fixed format dd-MM-yyyy HH:mm:ss, then moves the end picker's allowed
 * range and, where needed, its value. Typing and pasting both pass through
 * DateTimePickerHelper.IsTextAllowed and a length cap.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Playback
{
    /// <summary>
    /// Interaction logic for PlaybackWizardModalView.xaml
    /// </summary>
    public partial class PlaybackWizardModalView : BaseWindow
    {
        public PlaybackWizardModalView()
        {
            InitializeComponent();
        }

        private void StartDate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Nothing happens until both pickers hold a value.
            if (StartDatePicker.Value == null || EndDatePicker.Value == null) return;

            // Value is rewritten to what the displayed text parses to under the fixed format, so
            // the stored value matches the shown text.
            DateTime.TryParseExact(StartDatePicker.Text, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var startDate);
            if (StartDatePicker.Value != startDate)
            {
                StartDatePicker.Value = startDate;
            }

            // Set the EndDatePicker MinDate as StartDatePicker Value
            EndDatePicker.MinDate = StartDatePicker.Value.Value;
            // Set the EndDatePicker MaxDate as StartDatePicker Value + 24h
            EndDatePicker.MaxDate = StartDatePicker.Value.Value.AddDays(1).AddTicks(-1);

            // The end is reset to the latest allowed value when it lies more than a day after the
            // start or before it.
            if (EndDatePicker.Value > startDate.AddDays(1).AddTicks(-1) || EndDatePicker.Value < startDate)
                EndDatePicker.Value = startDate.AddDays(1).AddTicks(-1);
        }

        private void DatePicker_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data can be pasted; any other format is cancelled.
            if (e.DataObject.GetDataPresent(typeof(String))) {
                var text = (String)e.DataObject.GetData(typeof(String));
                if (!DateTimePickerHelper.IsTextAllowed(text))
                {
                    e.CancelCommand();
                }

                // A paste that would push the text past 30 characters is cancelled; the count uses
                // the whole existing text, without taking off any selection the paste replaces.
                if (sender is Xceed.Wpf.Toolkit.DateTimePicker dateTimePickerValue && text != null && !string.IsNullOrWhiteSpace(text) && (dateTimePickerValue.Text.Length + text.Length) > 30) 
                {
                    e.CancelCommand();
                    return;
                }
            }
            else {
                e.CancelCommand();
            }
        }

        private void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var combinedLength = 0;
            if (sender is Xceed.Wpf.Toolkit.DateTimePicker dateTimePickerValue)
            {
                combinedLength = dateTimePickerValue.Text.Length + e.Text.Length;
            }
            // Typed input is capped at 20 characters in all, lower than the 30 allowed for pastes;
            // a sender that is not a DateTimePicker counts as length 0, so only the character
            // check applies.
            e.Handled = !DateTimePickerHelper.IsTextAllowed(e.Text) || combinedLength > 20;
        }
    }
}
