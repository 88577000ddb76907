/*
 * Checks the Termine tab. The list begins with the notes row, followed by days from today on, and
 * rows that appear cause more pages to load. Tapping the notes row opens its details even when the
 * waste type caches start empty. Switching off a waste type in the filter stores the remaining ids
 * and removes the days that held only that type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp;
using WasteXApp.Services;
using WasteXApp.Views;
using WasteXApp.ViewModels.Converters;

namespace WasteApp
{
    [TestClass]
    public class ScheduleTest : AppTest
    {
        /// <summary>
        /// Waste type id 1 is the one the filter shows as Restmüll.
        /// </summary>
        const int Restmuell = 1;

        [TestMethod]
        public void ScheduleListsComingDaysAfterTheNotesAndOpensTheirDetails()
        {
            ChooseAddress("Musterstadt", "Hauptstraße", "5");
            var screen = Tap("Termine");

            var days = App.ScheduleViewModel.EventDays;
            Assert.IsTrue(days[0].IsSpecial);
            Assert.IsTrue(days.Skip(1).All(d => d.Date >= DateTime.Today));
            var first = days[1].Date;
            StringAssert.Contains(screen, "- (icon) (icon) (icon) (icon) Hinweise zur Abfuhr\n");
            StringAssert.Contains(screen, $"- {first.Day} {DateTime2MonthNameConverter.MonthNames[first.Month - 1]} ");
            // Rows that appeared asked for the next page.
            Assert.IsTrue(days.Count > 21);

            // As on a first open in a new process: the icons are loaded, the names not yet, and no
            // cell has bound.
            App.UnitOfWork.WasteTypesRepo = new WasteTypesRepository();
            // Only the image source is loaded into the new repository, which leaves the names
            // unloaded, so the detail view has to fetch them itself.
            Task.Run(async () => await App.UnitOfWork.WasteTypesRepo.WasteTypesImageSource).Wait();
            // The cell's private static caches are reset by reflection; otherwise values from the
            // earlier tap would hide the first-open path under test.
            foreach (var cache in new[] { "wasteTypes", "wasteTypesImageSource" })
                typeof(WasteTypeViewCell).GetField(cache, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Tap("Hinweise zur Abfuhr");
            Idle();
            screen = Screen.Print();
            StringAssert.Contains(screen, "Restmüll");
            StringAssert.Contains(screen, "Hinweise zur Abfuhr");
        }

        [TestMethod]
        public void SwitchedOffWasteTypeLeavesTheSchedule()
        {
            ChooseAddress("Musterstadt", "Hauptstraße", "5");
            Tap("Termine");
            Assert.IsTrue(App.ScheduleViewModel.EventDays.Any(d => !d.IsSpecial && d.Events.All(e => e.WasteTypeID == Restmuell)));

            Tap("Filtern");
            Tap("Restmüll");
            Screen.Back();
            Idle();

            // With Restmüll (1) switched off, the stored selection lists the other ids, 2 to 7.
            Assert.AreEqual("2,3,4,5,6,7", App.Instance.Properties["SelectedWasteTypes"]);
            // Only days on which every event is Restmüll disappear; mixed days may stay.
            Assert.IsFalse(App.ScheduleViewModel.EventDays.Any(d => !d.IsSpecial && d.Events.All(e => e.WasteTypeID == Restmuell)));
        }
    }
}
