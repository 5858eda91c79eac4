// Stands in for the Xceed WPF toolkit's date and time boxes (DateTimeUpDown, DateTimePicker, TimeSpanUpDown and
// DateTimePart): the part under the caret (day, hour, minute...) is the one the Up and Down keys step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Has fewer members than the toolkit's DateTimePart, which also names parts such as DayName,
    /// MonthName and Millisecond.
    /// </summary>
    public enum DateTimePart
    {
        Other,
        Day,
        Month,
        Year,
        Hour12,
        Hour24,
        Minute,
        Second,
        AmPmDesignator
    }

    public abstract class DateTimeUpDownBase<T> : UpDownBase<T>
    {
        /// <summary>
        /// The parts in the order their digit or letter groups stand in the text.
        /// </summary>
        protected abstract IList<DateTimePart> Parts { get; }

        /// <summary>
        /// The part whose group holds the caret; setting it selects that group.
        /// </summary>
        public DateTimePart CurrentDateTimePart
        {
            get
            {
                List<Tuple<int, int>> groups = TextGroups();
                for (int i = 0; i < groups.Count && i < Parts.Count; i++)
                {
                    if (CaretIndex >= groups[i].Item1 && CaretIndex <= groups[i].Item1 + groups[i].Item2)
                    {
                        return Parts[i];
                    }
                }
                return DateTimePart.Other;
            }
            set
            {
                int index = Parts.IndexOf(value);
                List<Tuple<int, int>> groups = TextGroups();
                if (index >= 0 && index < groups.Count)
                {
                    Select(groups[index].Item1, groups[index].Item2);
                }
            }
        }

        /// <summary>
        /// Start and length of each run of letters or digits in the text.
        /// </summary>
        private List<Tuple<int, int>> TextGroups()
        {
            var groups = new List<Tuple<int, int>>();
            string text = Text ?? "";
            int start = -1;
            for (int i = 0; i <= text.Length; i++)
            {
                bool inGroup = i < text.Length && char.IsLetterOrDigit(text[i]);
                if (inGroup && start < 0)
                {
                    start = i;
                }
                else if (!inGroup && start >= 0)
                {
                    groups.Add(Tuple.Create(start, i - start));
                    start = -1;
                }
            }
            return groups;
        }

        protected abstract T Step(T value, DateTimePart part, int steps);

        protected override void OnIncrement() => StepCurrentPart(1);

        protected override void OnDecrement() => StepCurrentPart(-1);

        private void StepCurrentPart(int steps)
        {
            DateTimePart part = CurrentDateTimePart;
            Value = Step(Value, part, steps);
            CurrentDateTimePart = part;
        }
    }

    public class DateTimeUpDown : DateTimeUpDownBase<DateTime?>
    {
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(nameof(FormatString), typeof(string), typeof(DateTimeUpDown),
            new PropertyMetadata(null, (d, e) => ((DateTimeUpDown)d).ShowValue()));

        /// <summary>
        /// The custom date and time pattern of the text; null shows the culture's short date and long time.
        /// </summary>
        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        /// <summary>
        /// A null FormatString falls back to short date and long time here; the toolkit's
        /// DateTimeUpDown formats by its Format property instead, full date and time by default,
        /// and reads FormatString only when Format is Custom.
        /// </summary>
        private string Pattern => FormatString ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

        protected override IList<DateTimePart> Parts
        {
            get
            {
                var parts = new List<DateTimePart>();
                char last = '\0';
                foreach (char c in Pattern)
                {
                    // A run of one pattern letter gives one part whatever its length, so ddd or
                    // MMM count as Day or Month here, while the toolkit takes them as DayName and
                    // MonthName.
                    if (c != last && "dMyHhmst".IndexOf(c) >= 0)
                    {
                        parts.Add(PartOf(c));
                    }
                    last = c;
                }
                return parts;
            }
        }

        private static DateTimePart PartOf(char patternLetter)
        {
            switch (patternLetter)
            {
                case 'd': return DateTimePart.Day;
                case 'M': return DateTimePart.Month;
                case 'y': return DateTimePart.Year;
                case 'H': return DateTimePart.Hour24;
                case 'h': return DateTimePart.Hour12;
                case 'm': return DateTimePart.Minute;
                case 's': return DateTimePart.Second;
                default: return DateTimePart.AmPmDesignator;
            }
        }

        protected override DateTime? Step(DateTime? value, DateTimePart part, int steps)
        {
            if (!value.HasValue)
            {
                return DateTime.Now;
            }
            try
            {
                switch (part)
                {
                    case DateTimePart.Day: return value.Value.AddDays(steps);
                    case DateTimePart.Month: return value.Value.AddMonths(steps);
                    case DateTimePart.Year: return value.Value.AddYears(steps);
                    case DateTimePart.Hour12:
                    case DateTimePart.Hour24: return value.Value.AddHours(steps);
                    case DateTimePart.Minute: return value.Value.AddMinutes(steps);
                    case DateTimePart.Second: return value.Value.AddSeconds(steps);
                    case DateTimePart.AmPmDesignator: return value.Value.AddHours(12 * steps);
                    default: return value;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return value;
            }
        }

        protected override bool TryParseText(string text, out DateTime? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            bool parsed = DateTime.TryParseExact(text, Pattern, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date);
            value = date;
            return parsed;
        }

        protected override string FormatValue(DateTime? value) => value?.ToString(Pattern, CultureInfo.CurrentCulture) ?? "";
    }

    /// <summary>
    /// A DateTimeUpDown whose value stays within MinDate and MaxDate.
    /// </summary>
    public class DateTimePicker : DateTimeUpDown
    {
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(nameof(MinDate), typeof(DateTime), typeof(DateTimePicker),
            new PropertyMetadata(DateTime.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(nameof(MaxDate), typeof(DateTime), typeof(DateTimePicker),
            new PropertyMetadata(DateTime.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        public DateTime MinDate
        {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DateTime MaxDate
        {
            get => (DateTime)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        protected override DateTime? CoerceToRange(DateTime? value)
        {
            if (value < MinDate)
            {
                return MinDate;
            }
            if (value > MaxDate)
            {
                return MaxDate;
            }
            return value;
        }
    }

    /// <summary>
    /// A duration shown as hours:minutes:seconds.
    /// </summary>
    public class TimeSpanUpDown : DateTimeUpDownBase<TimeSpan?>
    {
        private static readonly DateTimePart[] TimeParts = { DateTimePart.Hour24, DateTimePart.Minute, DateTimePart.Second };

        protected override IList<DateTimePart> Parts => TimeParts;

        protected override TimeSpan? Step(TimeSpan? value, DateTimePart part, int steps)
        {
            TimeSpan current = value ?? TimeSpan.Zero;
            switch (part)
            {
                case DateTimePart.Hour24: return current + TimeSpan.FromHours(steps);
                case DateTimePart.Minute: return current + TimeSpan.FromMinutes(steps);
                case DateTimePart.Second: return current + TimeSpan.FromSeconds(steps);
                default: return value;
            }
        }

        protected override bool TryParseText(string text, out TimeSpan? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            string[] fields = text.Split(':');
            if (fields.Length == 3 && int.TryParse(fields[0], out int hours) && int.TryParse(fields[1], out int minutes) && int.TryParse(fields[2], out int seconds))
            {
                value = new TimeSpan(hours, minutes, seconds);
                return true;
            }
            return false;
        }

        protected override string FormatValue(TimeSpan? value)
        {
            if (!value.HasValue)
            {
                return "";
            }
            TimeSpan time = value.Value.Duration();
            return (value.Value < TimeSpan.Zero ? "-" : "") + $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";
        }
    }
}
