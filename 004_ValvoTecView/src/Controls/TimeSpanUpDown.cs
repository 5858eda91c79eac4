/*
 * Xceed TimeSpanUpDown variant that blocks typed text, swallows keys that
 * DateTimePickerHelper.IsValidKey rejects, and changes how the spinner steps. On the minute part,
 * each step adds or subtracts MinuteIncrement minutes. On the year part, steps do nothing, and
 * every other part uses the toolkit's own step.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ValvoTec.View.Helpers;
using Xceed.Wpf.Toolkit;

namespace ValvoTec.View.Controls
{
    public class TimeSpanUpDown : Xceed.Wpf.Toolkit.TimeSpanUpDown
    {
        /// <summary>
        /// Step size for the minute part, default 1. For example, 15 turns 01:10 into 01:25 on
        /// increment and into 00:55 on decrement.
        /// </summary>
        public static readonly DependencyProperty MinuteIncrementProperty = DependencyProperty.RegisterAttached(nameof(MinuteIncrement), typeof(int), typeof(TimeSpanUpDown), new PropertyMetadata(1));

        public TimeSpanUpDown()
        {
            AllowTextInput = false;
            this.KeyDown += TimeSpanUpDown_KeyDown;
        }

        public int MinuteIncrement
        {
            get { return (int)this.GetValue(MinuteIncrementProperty); }
            set { this.SetValue(MinuteIncrementProperty, value); }
        }

        protected override void OnIncrement()
        {
            DateTimePart dateTimePart = CurrentDateTimePart;

            switch (dateTimePart)
            {
                case DateTimePart.Minute:
                    // If Value is null, the lifted addition leaves it null. The current part is
                    // assigned again so that Minute remains the current part after Value changes.
                    Value = Value + TimeSpan.FromMinutes(MinuteIncrement);
                    CurrentDateTimePart = DateTimePart.Minute;
                    break;
                case DateTimePart.Year:
                    // A step on the year part only reassigns the part, so the value is left
                    // unchanged.
                    CurrentDateTimePart = DateTimePart.Year;
                    break;
                default:
                    base.OnIncrement();
                    break;
            }
        }

        protected override void OnDecrement()
        {
            DateTimePart dateTimePart = CurrentDateTimePart;

            switch (dateTimePart)
            {
                case DateTimePart.Minute:
                    // Subtraction follows the same rules as the increment, so a null Value stays
                    // null.
                    Value = Value - TimeSpan.FromMinutes(MinuteIncrement);
                    CurrentDateTimePart = DateTimePart.Minute;
                    break;
                case DateTimePart.Year:
                    CurrentDateTimePart = DateTimePart.Year;
                    break;
                default:
                    base.OnDecrement();
                    break;
            }
        }
        private void TimeSpanUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking a rejected key handled stops it from reaching the toolkit's own key
            // handling.
            if (!DateTimePickerHelper.IsValidKey(e.Key))
            {
                e.Handled = true;
            }
        }
    }
}
