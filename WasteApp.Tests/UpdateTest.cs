/*
 * Checks update handling against the server's data file. A newer version on the server offers an
 * update and opens its download link, while an equal version offers nothing. A newer app keeps
 * settings and raises the stored version code, and a downgrade wipes them. A chosen address
 * prefetches its schedule. On resume, a stored address id that the server has renumbered is
 * followed and one it has removed is dropped.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp;

namespace WasteApp
{
    [TestClass]
    public class UpdateTest : AppTest
    {
        [TestMethod]
        public void NewerServerVersionOffersTheUpdateAndTheNewestDoesNot()
        {
            // The launch in AppTest.Launch has already met the newer server version, so the alert
            // is there before any step.
            StringAssert.StartsWith(Screen.Alerts.Last(), "Update verfügbar");

            Screen.AnswerNextAlert(true);
            Screen.Resume();
            Idle();
            Assert.AreEqual("http://localhost:5080/download/abfallkalender-2.1.0.apk", Screen.OpenedUris.Last().ToString());

            var data = File.ReadAllText(WebApi.DataFile);
            // Editing the server's data file changes the version it reports; the finally block
            // restores the file for the other tests.
            File.WriteAllText(WebApi.DataFile, data.Replace("\"2.1.0\"", "\"2.0.3\""));
            try
            {
                var alertCount = Screen.Alerts.Count;
                Screen.Resume();
                Idle();
                // An unchanged alert count after resume means the equal version offered no update.
                Assert.AreEqual(alertCount, Screen.Alerts.Count);
            }
            finally
            {
                File.WriteAllText(WebApi.DataFile, data);
            }
        }

        [TestMethod]
        public void NewVersionKeepsSettingsAndALowerOneWipesThem()
        {
            // Version code 2000000 is below the app's 2000300, so the relaunch counts as an
            // upgrade and keeps the address; 3000000 is above it and counts as a downgrade.
            App.Instance.Properties["CurrentAppVersionCode"] = 2000000;
            App.Instance.Properties["AddressId"] = 1003;
            App.Instance.Properties["AddressName"] = "Hauptstraße 5";
            Relaunch();
            Assert.AreEqual(2000300, App.Instance.Properties["CurrentAppVersionCode"]);
            Assert.AreEqual(1003, App.Instance.Properties["AddressId"]);

            App.Instance.Properties["CurrentAppVersionCode"] = 3000000;
            Relaunch();
            Assert.IsFalse(App.Instance.Properties.ContainsKey("AddressId"));
            StringAssert.Contains(Screen.Print(), "Beim Aktualisieren der App konnten Ihre Einstellungen nicht übernommen werden.");
        }

        [TestMethod]
        public void ChosenAddressPrefetchesItsSchedule()
        {
            ChooseAddress("Musterstadt", "Hauptstraße", "5");

            Assert.AreEqual(1003, App.Instance.Properties["AppUpgrade_AddressDirectoryNodeId"]);
            StringAssert.Contains((string)App.Instance.Properties["AppUpgrade_TourSchedule"], "\"AddressDirectoryNodeId\":1003");
        }

        [TestMethod]
        public void RenumberedAddressFollowsTheServerAndAGoneOneIsDropped()
        {
            App.Instance.Properties["AddressId"] = 1005;
            App.Instance.Properties["AddressName"] = "Hauptstraße 9";
            // The view model is captured before the resume so the test can show it gets replaced.
            var scheduleViewModel = App.ScheduleViewModel;
            Screen.Resume();
            Idle();
            Assert.AreEqual(1004, App.Instance.Properties["AddressId"]);
            // The update reloads the schedule for the new id.
            Assert.AreNotSame(scheduleViewModel, App.ScheduleViewModel);
            StringAssert.Contains(Tap("Termine"), "Hinweise zur Abfuhr");

            // 1013 is an id the server no longer knows, so the resume drops the stored address.
            App.Instance.Properties["AddressId"] = 1013;
            Screen.Resume();
            Idle();
            Assert.IsFalse(App.Instance.Properties.ContainsKey("AddressId"));
        }
    }
}
