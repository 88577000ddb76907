/*
 * Checks the home tab and its neighbours. Once an address is chosen, the card shows the next
 * collection in place of the welcome card. The news tab lists the feed. The Info page shows the
 * version and address id, and its reset clears the stored address and drops the schedule tab.
 */
using System.Linq;
using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp;
using WasteXApp.ViewModels.Converters;

namespace WasteApp
{
    [TestClass]
    public class HomeTest : AppTest
    {
        [TestMethod]
        public void HomeShowsTheNextCollectionInsteadOfTheWelcomeCard()
        {
            var screen = ChooseAddress("Musterstadt", "Hauptstraße", "5");

            // The expected day comes from the app's own loaded schedule, skipping the special
            // notes row, so the check follows whatever dates the server data yields.
            var next = App.ScheduleViewModel.EventDays.First(d => !d.IsSpecial);
            StringAssert.Contains(screen, "| Ihr nächster Abfuhrtermin\n| für Hauptstraße 5\n");
            // MonthNames is indexed from zero, hence Month - 1.
            StringAssert.Contains(screen, $"| {next.Date.Day} {DateTime2MonthNameConverter.MonthNames[next.Date.Month - 1]}");
            Assert.IsFalse(screen.Contains("Willkommen"));
        }

        [TestMethod]
        public void NewsTabListsTheFeed()
        {
            StringAssert.Contains(Tap("Aktuelles"), "Neue Gelbe Tonne ab Januar");
        }

        [TestMethod]
        public void InfoShowsVersionAndAddressAndResetReturnsToWelcome()
        {
            ChooseAddress("Musterstadt", "Hauptstraße", "5");
            Tap("Service");
            var screen = Tap("Info");
            StringAssert.Contains(screen, "Version\n2.0.3\n");
            StringAssert.Contains(screen, "AN: 1003");

            screen = Tap("App zurücksetzen");

            StringAssert.Contains(screen, "tabs (fixed): [Übersicht] | Aktuelles | Service");
            StringAssert.Contains(screen, "Willkommen");
            Assert.IsFalse(App.Instance.Properties.ContainsKey("AddressId"));
        }
    }
}
