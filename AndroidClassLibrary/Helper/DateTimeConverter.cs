using System;
using Java.Util;

namespace AndroidClassLibrary.Helper
{
    public static class DateTimeConverter
    {
        /// <summary>
        /// Uses the device's default time zone; the millisecond is reset, so the result is the
        /// exact second.
        /// </summary>
        public static long ToCalendarTimeInMillis(this DateTime date)
        {
            var calendar = Calendar.Instance;
            calendar.Set(CalendarField.Year, date.Year);
            // Java months are zero-based: December, 12, becomes 11.
            calendar.Set(CalendarField.Month, date.Month - 1);
            calendar.Set(CalendarField.DayOfMonth, date.Day);
            calendar.Set(CalendarField.HourOfDay, date.Hour);
            calendar.Set(CalendarField.Minute, date.Minute);
            calendar.Set(CalendarField.Second, date.Second);
            calendar.Set(CalendarField.Millisecond, 0);
            return calendar.TimeInMillis;
        }
    }
}
