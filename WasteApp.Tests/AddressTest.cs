using System.Linq;
using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp;

namespace WasteApp
{
    [TestClass]
    public class AddressTest : AppTest
    {
        [TestMethod]
        public void ChoosingAHouseNumberStoresTheAddressAndAddsTheScheduleTabOnce()
        {
            var screen = ChooseAddress("Musterstadt", "Hauptstraße", "5");

            Assert.AreEqual(1003, App.Instance.Properties["AddressId"]);
            Assert.AreEqual("Hauptstraße 5", App.Instance.Properties["AddressName"]);
            StringAssert.Contains(screen, "tabs (fixed): [Übersicht] | Termine | Aktuelles | Service");
            StringAssert.Contains(screen, "für Hauptstraße 5");

            // Choosing again while an address is stored: this street is already a leaf, so its
            // stored name gets the town appended, and the tab bar keeps a single Termine tab
            // rather than gaining a second.
            screen = ChooseAddress("Musterstadt", "Am Mühlbach");

            Assert.AreEqual("Am Mühlbach, Musterstadt", App.Instance.Properties["AddressName"]);
            StringAssert.Contains(screen, "tabs (fixed): [Übersicht] | Termine | Aktuelles | Service");
            StringAssert.Contains(screen, "für Am Mühlbach, Musterstadt");
        }

        [TestMethod]
        public void SearchReplacesTheListAndClearingReloadsIt()
        {
            ChooseAddress("Musterstadt");

            Screen.Type("mühl");
            Screen.Search();
            Idle();
            var screen = Screen.Print();
            StringAssert.Contains(screen, "- Am Mühlbach");
            StringAssert.Contains(screen, "- Alter Mühlweg");
            Assert.IsFalse(screen.Contains("Hauptstraße"));

            Screen.Type("Gibtesnicht");
            Screen.Search();
            Idle();
            StringAssert.Contains(Screen.Print(), "Es wurden keine passenden Einträge gefunden.");

            // An empty query needs no Search tap, because clearing the text alone brings back the
            // full street list.
            Screen.Type("");
            Idle();
            StringAssert.Contains(Screen.Print(), "- Hauptstraße");
        }

        [TestMethod]
        public void FailedLoadShowsTheErrorView()
        {
            // The finally block restarts the shared server, since every later test in the assembly
            // relies on it.
            WebApi.Stop();
            try
            {
                StringAssert.Contains(Tap("Adresse auswählen"), "Es ist ein Fehler beim Laden der Daten aufgetreten!");
            }
            finally
            {
                WebApi.Start();
            }
            // A failed load must not leave a half-stored address behind.
            Assert.IsFalse(App.Instance.Properties.ContainsKey("AddressId"));
        }
    }
}
