using System;
using System.Globalization;
using Xamarin.Forms;

namespace WasteXApp.ViewModels.Converters
{
    /// <summary>
    /// A collection date relative to today: "Heute", "Morgen", "Übermorgen", "In 3 Tagen" .. "In 6
    /// Tagen"; the label shows only within that week (EventDayRelativityVisibilityConverter).
    /// </summary>
    public class EventDayRelativityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return null;

            var days = DaysFromToday(date);
            switch (days)
            {
                case 0: return "Heute";
                case 1: return "Morgen";
                case 2: return "Übermorgen";
                default: return $"In {days} Tagen";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static int DaysFromToday(DateTime date)
        {
            return (int)(date.Date - DateTime.Now.Date).TotalDays;
        }
    }
}
