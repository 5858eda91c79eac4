/*
 * Provides a tab-hosted control that sets its icon path and title at construction and exposes its
 * DataContext through ITabView. It keeps a start and end date range consistent: changing the start
 * date pins the end date to the last tick of the same 24-hour span. The date pickers accept typed
 * or pasted text only when DateTimePickerHelper allows it and the picker's resulting text stays
 * within 30 characters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.Core;
using Quartz.Util;
using ValvoTec.View.Helpers;

namespace ValvoTec.View.FaceDetection
{
    /// <summary>
    /// Interaction logic for FaceDetectionView.xaml
    /// </summary>
    public partial class FaceDetectionView : UserControl, ITabView 
    {
        public string Title { get; set; }
        public int Index { get; set; }
        public string Icon { get; set; }
        
        public FaceDetectionView()
        {

            InitializeComponent();
            Icon = "../Images/Alarm/icon-FaceDetected-white.png";
            Title = "FaceDetectionWindowTitle";
            
        }

        /// <summary>
        /// Acts only when both pickers hold values; if the end picker is empty, nothing changes. A
        /// start of 08:30 sets the minimum to 08:30 and the maximum to 08:29:59.9999999 the next
        /// day.
        /// </summary>
        private void StartDate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.StartDatePicker.Value.HasValue)
            {
                if (this.EndDatePicker.Value.HasValue)
                {
                    EndDatePicker.MinDate = this.StartDatePicker.Value.Value;
                    EndDatePicker.MaxDate = StartDatePicker.Value.Value.AddDays(1).AddTicks(-1);
                    // Overwrites any end value the user had chosen with the latest allowed moment.
                    EndDatePicker.Value = EndDatePicker.MaxDate;
                }
            }
        }

        /// <summary>
        /// Non-text clipboard data is refused. Text is refused when the helper rejects it, or when
        /// the picker's current text plus the pasted text exceeds 30 characters, for example 25 + 6
        /// = 31.
        /// </summary>
        private void DatePicker_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.DataObject.GetDataPresent(typeof(string));

            if (isText)
            {
                string text = (string)e.DataObject.GetData(typeof(string));

                if (!DateTimePickerHelper.IsTextAllowed(text))
                {
                    e.CancelCommand();
                }

                //Set max length for the text in case of pasting data
                if (sender is Xceed.Wpf.Toolkit.DateTimePicker && text != null && !text.IsNullOrWhiteSpace() && ((Xceed.Wpf.Toolkit.DateTimePicker)sender).Text.Length + text.Length > 30)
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
        /// Applies the same 30-character cap to typed input. For other senders the length stays 0,
        /// so only the helper check applies.
        /// </summary>
        private void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int textlen = 0;
            //Set max length for the text in case of manually entering characters
            if (sender is Xceed.Wpf.Toolkit.DateTimePicker)
            {
                textlen = ((Xceed.Wpf.Toolkit.DateTimePicker)sender).Text.Length + e.Text.Length;
            }
            e.Handled = !(DateTimePickerHelper.IsTextAllowed(e.Text) && textlen <= 30);
        }

        /// <summary>
        /// The explicit implementation forwards to the control's own DataContext, so a value set
        /// through ITabView is what the XAML bindings see.
        /// </summary>
        object ITabView.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
