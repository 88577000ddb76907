/*
 * Checks the view converters directly, without launching the app: relative names for today and
 * tomorrow, and German month and weekday names that come out even though the invariant culture is
 * passed in.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp.ViewModels.Converters;

namespace WasteApp
{
    [TestClass]
    public class ConverterTest
    {
        [TestMethod]
        public void RelativeDayNamesAndGermanCalendarNames()
        {
            var relativity = new EventDayRelativityConverter();
            Assert.AreEqual("Heute", relativity.Convert(DateTime.Today, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.AreEqual("Morgen", relativity.Convert(DateTime.Today.AddDays(1), typeof(string), null, CultureInfo.InvariantCulture));
            // Fixed dates keep these two checks independent of the day the test runs.
            Assert.AreEqual("März", new DateTime2MonthNameConverter().Convert(new DateTime(2027, 3, 1), typeof(string), null, CultureInfo.InvariantCulture));
            Assert.AreEqual("Sonntag", new DateTime2DayNameConverter().Convert(new DateTime(2027, 3, 7), typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
