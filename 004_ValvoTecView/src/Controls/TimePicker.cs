/*
 * Templated time editor that shows hours, minutes and seconds in three text boxes with step
 * buttons, and keeps a DateTime SelectedTime within MinTime and MaxTime. Typed digits are
 * intercepted and turned into the SelectedHour, SelectedMinute and SelectedSecond integers.
 * ValidateAndSetTime then combines those integers into a date-time, clamps it through
 * DateTimePickerHelper and writes it back; this happens on focus changes and on Enter, Up or Down.
 * In the other direction, a new SelectedTime is split back into the three integers and announced
 * through the bubbling SelectedTimeChanged routed event. Arrow keys and the two buttons step
 * whichever box last became current.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ValvoTec.View.Helpers;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// The template must supply all five parts with these types. OnApplyTemplate subscribes to each
    /// one without a null check, so a missing or differently typed part throws there.
    /// </summary>
    [TemplatePart(Name = "PART_Hours", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Minutes", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Seconds", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_IncreaseTime", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DecrementTime", Type = typeof(ButtonBase))]
    public class TimePicker : Control
    {
        /// <summary>
        /// These are set in OnApplyTemplate; until a template is applied they are null and no text
        /// or key handlers are attached.
        /// </summary>
        private TextBox hours;
        private TextBox minutes;
        private TextBox seconds;

        /// <summary>
        /// Holds the box that last got focus, mouse capture or a mouse up, and decides which field
        /// the step buttons and arrow keys change. While it is null, steps go to seconds.
        /// </summary>
        private TextBox currentlySelectedTextBox;

        public static readonly DependencyProperty MinTimeProperty;
        public static readonly DependencyProperty MaxTimeProperty;
        public static readonly DependencyProperty SelectedTimeProperty;

        /// <summary>
        /// These field properties have no coercion or change callback, so after typing they can
        /// disagree with SelectedTime until ValidateAndSetTime runs.
        /// </summary>
        public static readonly DependencyProperty SelectedHourProperty;
        public static readonly DependencyProperty SelectedMinuteProperty;
        public static readonly DependencyProperty SelectedSecondProperty;

        public static readonly RoutedEvent SelectedTimeChangedEvent;

        public DateTime MinTime
        {
            get => (DateTime)GetValue(MinTimeProperty);
            set => SetValue(MinTimeProperty, value);
        }

        public DateTime MaxTime
        {
            get => (DateTime)GetValue(MaxTimeProperty);
            set => SetValue(MaxTimeProperty, value);
        }

        public DateTime SelectedTime
        {
            get => (DateTime)GetValue(SelectedTimeProperty);
            set => SetValue(SelectedTimeProperty, value);
        }

        /// <summary>
        /// Coercion callback for SelectedTime. With MinTime 08:00 and MaxTime 17:00 on the same
        /// day, a request for 18:30 stores 17:00 and one for 07:00 stores 08:00. MinTime is checked
        /// first, so it wins when the two bounds cross.
        /// </summary>
        private static object ForceValidSelectedTime(DependencyObject sender, object value)
        {
            TimePicker timePicker = (TimePicker)sender;
            DateTime newTime = (DateTime)value;

            if (newTime < timePicker.MinTime) return timePicker.MinTime;

            if (newTime > timePicker.MaxTime) return timePicker.MaxTime;

            return newTime;
        }

        /// <summary>
        /// Pushes a new SelectedTime into the three field properties, writing each one only if it
        /// differs. It then raises SelectedTimeChanged with the coerced new value and the previous
        /// value. While isUpdatingTime is set, the change is neither mirrored nor announced.
        /// </summary>
        private static void SelectedTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimePicker timePicker = (TimePicker)sender;
            var newTime = (DateTime)e.NewValue;
            var oldTime = (DateTime)e.OldValue;

            if (!timePicker.isUpdatingTime)
            {
                timePicker.BeginUpdateSelectedTime();

                if (timePicker.SelectedHour != newTime.Hour) timePicker.SelectedHour = newTime.Hour;
                if (timePicker.SelectedMinute != newTime.Minute) timePicker.SelectedMinute = newTime.Minute;
                if (timePicker.SelectedSecond != newTime.Second) timePicker.SelectedSecond = newTime.Second;

                timePicker.EndUpdateSelectedTime();

                timePicker.OnTimeSelectedChanged(timePicker.SelectedTime, oldTime);
            }
        }

        public int SelectedHour
        {
            get => (int)GetValue(SelectedHourProperty);
            set => SetValue(SelectedHourProperty, value);
        }

        public int SelectedMinute
        {
            get => (int)GetValue(SelectedMinuteProperty);
            set => SetValue(SelectedMinuteProperty, value);
        }

        public int SelectedSecond
        {
            get => (int)GetValue(SelectedSecondProperty);
            set => SetValue(SelectedSecondProperty, value);
        }

        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add => AddHandler(SelectedTimeChangedEvent, value);
            remove => RemoveHandler(SelectedTimeChangedEvent, value);
        }

        /// <summary>
        /// Starts at the current clock time. MinTime and MaxTime are still at their defaults here,
        /// so nothing is clamped yet; setting either bound later re-coerces this value.
        /// </summary>
        public TimePicker()
        {
            SelectedTime = DateTime.Now;
        }

        static TimePicker()
        {
            // Changing either bound re-runs coercion on SelectedTime, so an existing selection is
            // pulled back inside the new range.
            MinTimeProperty = DependencyProperty.Register(nameof(MinTime), typeof(DateTime), typeof(TimePicker), new UIPropertyMetadata(DateTime.MinValue, (sender, e) => ((TimePicker)sender).CoerceValue(SelectedTimeProperty)));
            MaxTimeProperty = DependencyProperty.Register(nameof(MaxTime), typeof(DateTime), typeof(TimePicker), new UIPropertyMetadata(DateTime.MaxValue, (sender, e) => ((TimePicker)sender).CoerceValue(SelectedTimeProperty)));
            // Registering the clamp as a coerce callback means every assignment to SelectedTime,
            // including from bindings, is limited to the range before the change callback sees it.
            SelectedTimeProperty = DependencyProperty.Register(nameof(SelectedTime), typeof(DateTime), typeof(TimePicker), new UIPropertyMetadata(default(DateTime), SelectedTimePropertyChanged, ForceValidSelectedTime));
            SelectedHourProperty = DependencyProperty.Register(nameof(SelectedHour), typeof(int), typeof(TimePicker), new UIPropertyMetadata(0));
            SelectedMinuteProperty = DependencyProperty.Register(nameof(SelectedMinute), typeof(int), typeof(TimePicker), new UIPropertyMetadata(0));
            SelectedSecondProperty = DependencyProperty.Register(nameof(SelectedSecond), typeof(int), typeof(TimePicker), new UIPropertyMetadata(0));

            // Uses the bubble strategy, so a parent element can handle SelectedTimeChanged from
            // any picker inside it.
            SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent(nameof(SelectedTimeChanged), RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(TimePicker));

            // Makes WPF resolve the default style keyed by TimePicker rather than by Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
        }

        public override void OnApplyTemplate()
        {
            hours = GetTemplateChild("PART_Hours") as TextBox;
            hours.PreviewTextInput += HoursTextChanged;
            hours.KeyUp += HoursKeyUp;
            hours.GotFocus += TextGotFocus;
            hours.LostFocus += TextLostFocus;
            // Capture and mouse up also mark the box as current, so clicking into a box that
            // already has keyboard focus still redirects the step buttons to it.
            hours.GotMouseCapture += TextGotFocus;
            hours.MouseUp += TextGotFocus;

            minutes = GetTemplateChild("PART_Minutes") as TextBox;
            minutes.PreviewTextInput += MinutesTextChanged;
            minutes.KeyUp += MinutesKeyUp;
            minutes.GotFocus += TextGotFocus;
            minutes.LostFocus += TextLostFocus;
            minutes.GotMouseCapture += TextGotFocus;
            minutes.MouseUp += TextGotFocus;

            seconds = GetTemplateChild("PART_Seconds") as TextBox;
            seconds.PreviewTextInput += SecondsTextChanged;
            seconds.KeyUp += SecondsKeyUp;
            seconds.GotFocus += TextGotFocus;
            seconds.LostFocus += TextLostFocus;
            seconds.GotMouseCapture += TextGotFocus;
            seconds.MouseUp += TextGotFocus;

            var increaseTimeButton = GetTemplateChild("PART_IncreaseTime") as ButtonBase;
            var decrementTimeButton = GetTemplateChild("PART_DecrementTime") as ButtonBase;

            increaseTimeButton.Click += IncreaseTime;
            decrementTimeButton.Click += DecrementTime;
        }

        /// <summary>
        /// Making a box current first folds any pending typed field values into SelectedTime, so
        /// moving from one box to another commits the edit.
        /// </summary>
        private void TextGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            currentlySelectedTextBox = textBox;

            ValidateAndSetTime();
            textBox.CaretIndex = 3;
        }

        private void TextLostFocus(object sender, RoutedEventArgs e)
        {
            ValidateAndSetTime();
        }

        /// <summary>
        /// Marking the input handled stops the TextBox from inserting the character itself; the
        /// hour comes only from AdjustText, capped at 23.
        /// </summary>
        private void HoursTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(hours);

            SelectedHour = AdjustText(hours, e.Text, 23);

            hours.CaretIndex = 3;
            e.Handled = true;
        }

        private void MinutesTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(minutes);

            SelectedMinute = AdjustText(minutes, e.Text);

            minutes.CaretIndex = 3;
            e.Handled = true;
        }

        private void SecondsTextChanged(object sender, TextCompositionEventArgs e)
        {
            TrimSelectedText(seconds);

            SelectedSecond = AdjustText(seconds, e.Text);

            seconds.CaretIndex = 3;
            e.Handled = true;
        }

        /// <summary>
        /// Up steps the current field forward and Down steps it back. Any other key, which from the
        /// key handlers can only be Return, returns false without changing anything.
        /// </summary>
        private bool IncrementDecrementTime(Key selectedKey)
        {
            if (selectedKey == Key.Up)
                IncrementDecrementTime(true);

            else if (selectedKey == Key.Down)
                IncrementDecrementTime(false);

            else
                return false;

            return true;
        }

        private bool ValidateKey(Key selectedKey)
        {
            return selectedKey == Key.Return || selectedKey == Key.Up || selectedKey == Key.Down;
        }

        /// <summary>
        /// Left and Right are checked first to move between boxes. For Up or Down, the typed fields
        /// are committed and then stepped. For Return they are committed twice, and the second pass
        /// starts from the already clamped values.
        /// </summary>
        private void HoursKeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(hours, null, minutes, e.Key);
            if (ValidateKey(e.Key))
            {
                ValidateAndSetTime();
                if (!IncrementDecrementTime(e.Key))
                {
                    ValidateAndSetTime();
                }
            }
        }

        private void MinutesKeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(minutes, hours, seconds, e.Key);
            if (ValidateKey(e.Key))
            {
                ValidateAndSetTime();
                if (!IncrementDecrementTime(e.Key))
                {
                    ValidateAndSetTime();
                }
            }
        }

        private void SecondsKeyUp(object sender, KeyEventArgs e)
        {
            TryFocusNeighbourControl(seconds, minutes, null, e.Key);
            if (ValidateKey(e.Key))
            {
                ValidateAndSetTime();
                if (!IncrementDecrementTime(e.Key))
                {
                    ValidateAndSetTime();
                }
            }
        }

        private void DecrementTime(object sender, RoutedEventArgs e)
        {
            IncrementDecrementTime(false);
        }

        private void IncreaseTime(object sender, RoutedEventArgs e)
        {
            IncrementDecrementTime(true);
        }

        /// <summary>
        /// Picks the DateTimePickerHelper step for the current box and passes it the current range;
        /// if no box has been made current yet, the seconds branch runs. The result still goes
        /// through SelectedTime's coercion.
        /// </summary>
        private void IncrementDecrementTime(bool increment)
        {
            if (hours == currentlySelectedTextBox)
            {
                SelectedTime = ValvoTec.View.Helpers.DateTimePickerHelper.IncrementDecrementHour(SelectedTime, MinTime, MaxTime, increment);
            }
            else if (minutes == currentlySelectedTextBox)
            {
                SelectedTime = ValvoTec.View.Helpers.DateTimePickerHelper.IncrementDecrementMinute(SelectedTime, MinTime, MaxTime, increment);
            }
            else
            {
                SelectedTime = ValvoTec.View.Helpers.DateTimePickerHelper.IncrementDecrementSecond(SelectedTime, MinTime, MaxTime, increment);
            }
        }

        /// <summary>
        /// Builds the time on SelectedTime's date when MinTime is left at its default, else on
        /// MinTime's date, or on MaxTime's date if that falls before MinTime,
        /// which allows a range across midnight. Example: Min 22:00 on day D, Max 02:00 on D+1,
        /// fields 01:00 gives D+1 01:00. The fields are then rewritten from the clamped result.
        /// </summary>
        private void ValidateAndSetTime()
        {
            DateTime validTime = (MinTime == DateTime.MinValue ? SelectedTime.Date : MinTime.Date) + new TimeSpan(SelectedHour, SelectedMinute, SelectedSecond);
            if (validTime < MinTime)
            {
                validTime = MaxTime.Date + new TimeSpan(SelectedHour, SelectedMinute, SelectedSecond);
            }
            // Assigning SelectedTime runs coercion and, when the value changes,
            // SelectedTimePropertyChanged, which also sets the fields and raises
            // SelectedTimeChanged.
            SelectedTime = ValvoTec.View.Helpers.DateTimePickerHelper.ValidateTime(validTime, MinTime, MaxTime);

            SelectedHour = SelectedTime.Hour;
            SelectedMinute = SelectedTime.Minute;
            SelectedSecond = SelectedTime.Second;
        }

        /// <summary>
        /// Left moves to the previous box only when the caret is at the start. Right or Oem1 (the
        /// semicolon/colon key on a US layout) moves to the next box only when the caret is at the
        /// end, so the arrows otherwise still move within the text. A null neighbour means there is
        /// no box in that direction.
        /// </summary>
        private static void TryFocusNeighbourControl(TextBox currentControl, TextBox leftControl, TextBox rightControl, Key keyPressed)
        {
            if (keyPressed == Key.Left)
            {
                if (leftControl != null && currentControl.CaretIndex == 0)
                {
                    leftControl.Focus();

                    return;
                }
            }

            if (keyPressed == Key.Right || keyPressed == Key.Oem1)
            {
                if (rightControl != null && currentControl.CaretIndex == currentControl.Text.Length)
                {
                    rightControl.Focus();
                }
            }
        }

        /// <summary>
        /// Joins the last digit already shown with the typed text when the result fits within max;
        /// otherwise it uses the typed text alone, and 0 if even that is too big. With max 59, text
        /// 05 and typed 3 give 53. With max 23, text 15 and typed 7 try 57, which is too big, so
        /// the result is 7. Input rejected by ConverterHelper.IsInteger keeps the current text's
        /// value, or gives 0 if that is rejected too.
        /// </summary>
        private static int AdjustText(TextBox textBox, string newText, int max = 59)
        {
            if (ValvoTec.View.Helpers.ConverterHelper.IsInteger(newText))
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    string text = String.Concat(textBox.Text.Last().ToString(), newText);

                    if (ValvoTec.View.Helpers.ConverterHelper.IsInteger(text))
                    {
                        int intText = Convert.ToInt32(text);

                        if (intText <= max)
                        {
                            return intText;
                        }
                    }
                }
                int intNewText = Convert.ToInt32(newText);

                if (intNewText <= max) return intNewText;

                else return 0;
            }
            else
            {
                if (ValvoTec.View.Helpers.ConverterHelper.IsInteger(textBox.Text))
                {
                    return Convert.ToInt32(textBox.Text);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Typing over a selection drops the selected characters first, so with the whole text
        /// selected the next digit is read on its own.
        /// </summary>
        private static void TrimSelectedText(TextBox textBox)
        {
            if (textBox.SelectionLength > 0)
            {
                textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            }
        }

        /// <summary>
        /// Guard read by SelectedTimePropertyChanged and set only around its own field updates.
        /// </summary>
        private bool isUpdatingTime;

        private void BeginUpdateSelectedTime()
        {
            isUpdatingTime = true;
        }

        private void EndUpdateSelectedTime()
        {
            isUpdatingTime = false;
        }

        /// <summary>
        /// Builds the routed event data carrying both times and raises the event from this control.
        /// </summary>
        private void OnTimeSelectedChanged(DateTime newTime, DateTime oldTime)
        {
            var timeSelectedChangedEventArg = new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent)
            {
                NewTime = newTime,
                OldTime = oldTime
            };

            RaiseEvent(timeSelectedChangedEventArg);
        }
    }

    /// <summary>
    /// Routed event data for SelectedTimeChanged, holding the time after and before the change.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public DateTime NewTime { get; set; }
        public DateTime OldTime { get; set; }

        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }
}
