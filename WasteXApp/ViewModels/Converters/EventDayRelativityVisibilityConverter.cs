using System;
using System.Globalization;
using Xamarin.Forms;

namespace WasteXApp.ViewModels.Converters
{
    /// <summary>
    /// True for a date from today to six days ahead, the range EventDayRelativityConverter names.
    /// </summary>
    public class EventDayRelativityVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return false;

            var days = EventDayRelativityConverter.DaysFromToday(date);
            return days >= 0 && days < 7;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
