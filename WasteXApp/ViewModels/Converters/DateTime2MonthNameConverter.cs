/*
 * Converts a DateTime to its German month name for one-way bindings; any other value gives null,
 * and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WasteXApp.ViewModels.Converters
{
    /// <summary>
    /// A date to its German month name, e.g. "Januar".
    /// </summary>
    public class DateTime2MonthNameConverter : IValueConverter
    {
        public static readonly string[] MonthNames = { "Januar", "Februar", "März", "April", "Mai", "Juni", "Juli", "August", "September", "Oktober", "November", "Dezember" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Month runs from 1 to 12, so subtracting 1 gives the array index, e.g. March (3)
            // gives index 2, "März".
            return value is DateTime date ? MonthNames[date.Month - 1] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
