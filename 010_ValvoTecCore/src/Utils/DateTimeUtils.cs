using System;
using System.Collections.Generic;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.Utils
{
    /// <summary>
    /// Date and time helpers for the devices' locale and daylight saving settings.
    /// </summary>
    public static class DateTimeUtils
    {
        /// <summary>
        /// The devices' numbered time zones: a zone given as a number is the index in this list.
        /// </summary>
        public static readonly List<string> TimezoneList = new List<string>
        {
            "GMT+00:00", "GMT+01:00", "GMT+02:00", "GMT+03:00", "GMT+03:30", "GMT+04:00", "GMT+04:30",
            "GMT+05:00", "GMT+05:30", "GMT+05:45", "GMT+06:00", "GMT+06:30", "GMT+07:00", "GMT+08:00",
            "GMT+09:00", "GMT+09:30", "GMT+10:00", "GMT+11:00", "GMT+12:00", "GMT+13:00", "GMT-01:00",
            "GMT-02:00", "GMT-03:00", "GMT-03:30", "GMT-04:00", "GMT-05:00", "GMT-06:00", "GMT-07:00",
            "GMT-08:00", "GMT-09:00", "GMT-10:00", "GMT-11:00", "GMT-12:00"
        };

        /// <summary>
        /// The device's TimeFormat pattern: the first letter gives the date order ("M" month first,
        /// "d" day first, else year first) and a capital H means 24-hour time.
        /// </summary>
        public static string DateAndTimeFormatToString(DateFormatOptions dateFormat, TimeFormatOptions timeFormat)
        {
            string date;
            switch (dateFormat)
            {
                case DateFormatOptions.MonthDayYear:
                    date = "MM-dd-yyyy";
                    break;
                case DateFormatOptions.DayMonthYear:
                    date = "dd-MM-yyyy";
                    break;
                default:
                    date = "yyyy-MM-dd";
                    break;
            }
            return date + (timeFormat == TimeFormatOptions.HourSystem24 ? " HH:mm:ss" : " hh:mm:ss tt");
        }

        public static int ValidateYear(int year) => Clamp(year, DateTime.MinValue.Year, DateTime.MaxValue.Year);

        public static int ValidateMonth(int month) => Clamp(month, 1, 12);

        /// <summary>
        /// Keeps the week of the month between LastWeek (-1) and FourthWeek; 0 means no week.
        /// </summary>
        public static int ValidateWeek(int week) => Clamp(week, (int)WeekInMonthType.LastWeek, (int)WeekInMonthType.FourthWeek);

        public static int ValidateDay(int day) => Clamp(day, 1, 31);

        public static int ValidateHour(int hour) => Clamp(hour, 0, 23);

        public static int ValidateMinute(int minute) => Clamp(minute, 0, 59);

        /// <summary>
        /// Day of the month of the week-th given weekday (week -1 is the last one), e.g. the
        /// second Sunday of March.
        /// </summary>
        public static int DayOfMonthByWeek(int year, int month, int week, int dayOfWeek)
        {
            int daysInMonth = DateTime.DaysInMonth(year, month);
            if (week < 0)
            {
                int lastDay = (int)new DateTime(year, month, daysInMonth).DayOfWeek;
                return daysInMonth - ((lastDay - dayOfWeek + 7) % 7);
            }
            int firstDay = (int)new DateTime(year, month, 1).DayOfWeek;
            int day = 1 + ((dayOfWeek - firstDay + 7) % 7) + (Math.Max(week, 1) - 1) * 7;
            return day > daysInMonth ? day - 7 : day;
        }

        /// <summary>
        /// Weekday of the date; a day past the month's end counts as its last day.
        /// </summary>
        public static DayOfWeek DayOfWeekByDate(int year, int month, int day)
        {
            return new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month))).DayOfWeek;
        }

        private static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
    }
}
