using System;
using System.Linq;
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
            MainThread.RunUntilIdle();

            var coming = App.ScheduleViewModel.EventDays.Where(d => !d.IsSpecial && d.Date.AddHours(-6) > DateTime.Now).ToList();
            Assert.AreEqual(coming.Count, Phone.Alarms.Count);
            var first = Phone.Alarms.OrderBy(a => a.Time).First();
            Assert.AreEqual(coming[0].Date.AddHours(-6), first.Time);

            Assert.AreEqual(1, Phone.FireDueAlarms(first.Time));
            var notification = Phone.Notifications.Single();
            Assert.AreEqual("Morgen ist Abfuhrtag", notification.Title);
            Assert.AreEqual("Restmüll", notification.Text);

            Phone.DismissNotification(0);
            MainThread.RunUntilIdle();
            Phone.SendBroadcast(Intent.ActionBootCompleted);
            MainThread.RunUntilIdle();
            Assert.AreEqual(coming.Count - 1, Phone.Alarms.Count);
            Assert.IsFalse(Phone.Alarms.Any(a => a.Time == first.Time));

            Tap("Erinnern lassen");
            Tap("Erinnerung eingeschaltet");
            Screen.Back();
            MainThread.RunUntilIdle();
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
            MainThread.RunUntilIdle();

            StringAssert.StartsWith(Screen.Alerts.Last(), "Benachrichtigungen blockiert");
            StringAssert.Contains(Screen.Print(), "Derzeit werden sämtliche Benachrichtigungen der App blockiert.");
        }
    }
}
