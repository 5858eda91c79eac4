using System;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace ValvoTec.View.Helpers
{
    /// <summary>
    /// Input rules and stepping of the date and time boxes.
    /// </summary>
    public static class DateTimePickerHelper
    {
        /// <summary>
        /// Digits, the separators of a date and a time (/ : . - and space) and the letters of AM and PM.
        /// </summary>
        private static readonly Regex AllowedText = new Regex("^[0-9/:. AaPpMm-]+$");

        /// <summary>
        /// Empty or null text is rejected, as NumericHelper does.
        /// </summary>
        public static bool IsTextAllowed(string text) => !string.IsNullOrEmpty(text) && AllowedText.IsMatch(text);

        /// <summary>
        /// The keys that move between or step the parts of a date or time, and Tab and Enter; typing keys are not valid.
        /// </summary>
        public static bool IsValidKey(Key key)
        {
            switch (key)
            {
                case Key.Up:
                case Key.Down:
                case Key.Left:
                case Key.Right:
                case Key.Home:
                case Key.End:
                case Key.Tab:
                case Key.Enter:
                    return true;
                default:
                    return false;
            }
        }

        public static DateTime IncrementDecrementHour(DateTime selected, DateTime min, DateTime max, bool increment) =>
            Step(selected, TimeSpan.FromHours(1), min, max, increment);

        public static DateTime IncrementDecrementMinute(DateTime selected, DateTime min, DateTime max, bool increment) =>
            Step(selected, TimeSpan.FromMinutes(1), min, max, increment);

        public static DateTime IncrementDecrementSecond(DateTime selected, DateTime min, DateTime max, bool increment) =>
            Step(selected, TimeSpan.FromSeconds(1), min, max, increment);

        /// <summary>
        /// The time within min and max: below min gives min, above max gives max.
        /// </summary>
        public static DateTime ValidateTime(DateTime time, DateTime min, DateTime max)
        {
            if (time < min)
            {
                return min;
            }
            return time > max ? max : time;
        }

        private static DateTime Step(DateTime selected, TimeSpan step, DateTime min, DateTime max, bool increment) =>
            ValidateTime(increment ? selected + step : selected - step, min, max);
    }
}
