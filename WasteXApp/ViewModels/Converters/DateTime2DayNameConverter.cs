using System;
using System.Globalization;
using Xamarin.Forms;

namespace WasteXApp.ViewModels.Converters
{
    /// <summary>
    /// A date to its German day name, e.g. "Montag".
    /// </summary>
    public class DateTime2DayNameConverter : IValueConverter
    {
        /// <summary>
        /// Indexed by DayOfWeek (Sunday = 0); literal, so no culture data is needed on the device.
        /// </summary>
        public static readonly string[] DayNames = { "Sonntag", "Montag", "Dienstag", "Mittwoch", "Donnerstag", "Freitag", "Samstag" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? DayNames[(int)date.DayOfWeek] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
