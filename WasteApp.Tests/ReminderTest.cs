using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp;

namespace WasteApp
{
    [TestClass]
    public class ReminderTest : AppTest
    {
        [TestMethod]
        public void RemindersBecomeAlarmsNotificationsAndComeBackAfterBoot()
        {
            ChooseAddress("Musterstadt", "Hauptstraße", "5");
            Tap("Erinnern lassen");
            Tap("Erinnerung ausgeschaltet");
            Screen.SetTime(new TimeSpan(18, 0, 0));
            Screen.Back();
            Idle();

            // With the time set to 18:00, each alarm falls six hours before its day's midnight, so
            // at 18:00 the evening before; only days whose alarm time is still ahead count.
            // Example: a collection on the 10th alarms at 18:00 on the 9th.
            var coming = App.ScheduleViewModel.EventDays.Where(d => !d.IsSpecial && d.Date.AddHours(-6) > DateTime.Now).ToList();
            Assert.AreEqual(coming.Count, Phone.Alarms.Count);
            var alarms = Phone.Alarms.OrderBy(a => a.Time).ToList();
            Assert.AreEqual(coming[0].Date.AddHours(-6), alarms[0].Time);

            // Two alarms fire; the second notification replaces the first, and dismissing it
            // removes the second reminder only.
            Assert.AreEqual(2, Phone.FireDueAlarms(alarms[1].Time));
            var notification = Phone.Notifications.Single();
            Assert.AreEqual("Morgen ist Abfuhrtag", notification.Title);
            // The notification text is the second coming day's waste type names, looked up by id
            // in the repository and joined with a comma and a space.
            var wasteTypes = Task.Run(async () => await App.UnitOfWork.WasteTypesRepo.WasteTypes).Result;
            Assert.AreEqual(string.Join(", ", coming[1].Events.Select(e => wasteTypes.Single(w => w.WasteTypeID == e.WasteTypeID).Name)), notification.Text);

            Phone.DismissNotification(0);
            Idle();
            // The boot broadcast makes the app schedule its alarms again, which shows the
            // dismissed reminder was removed from storage and not only from the alarm list.
            Phone.SendBroadcast(Intent.ActionBootCompleted);
            Idle();
            Assert.AreEqual(coming.Count - 1, Phone.Alarms.Count);
            Assert.IsTrue(Phone.Alarms.Any(a => a.Time == alarms[0].Time));
            Assert.IsFalse(Phone.Alarms.Any(a => a.Time == alarms[1].Time));

            Tap("Erinnern lassen");
            Tap("Erinnerung eingeschaltet");
            Screen.Back();
            Idle();
            Assert.AreEqual(0, Phone.Alarms.Count);
        }

        [TestMethod]
        public void RefusedNotificationsShowTheAlertAndTheNotice()
        {
            Phone.Profile.NotificationsEnabled = false;
            Phone.Profile.PermissionDialogAnswer = "deny";
            ChooseAddress("Musterstadt", "Hauptstraße", "5");
            Tap("Erinnern lassen");
            Tap("Erinnerung ausgeschaltet");
            Screen.Back();
            Idle();

            StringAssert.StartsWith(Screen.Alerts.Last(), "Benachrichtigungen blockiert");
            StringAssert.Contains(Screen.Print(), "Derzeit werden sämtliche Benachrichtigungen der App blockiert.");

            // Refused while the waste-type page covers the settings: leaving them later keeps the
            // reminders.
            Tap("Erinnern lassen");
            Tap("Abfallarten auswählen");
            Screen.Back();
            Idle();
            Screen.Back();
            Idle();
            // No time was set here, so alarms are counted against days whose point seven hours
            // before midnight, 17:00 the evening before, is still ahead.
            Assert.AreEqual(App.ScheduleViewModel.EventDays.Count(d => !d.IsSpecial && d.Date.AddHours(-7) > DateTime.Now), Phone.Alarms.Count);
        }
    }
}
