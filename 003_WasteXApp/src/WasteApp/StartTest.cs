using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace WasteApp
{
    [TestClass]
    public class StartTest : AppTest
    {
        [TestMethod]
        public void LaunchShowsTabsAndWelcomeCard()
        {
            var screen = Screen.Print();

            StringAssert.Contains(screen, "tabs (fixed): [Übersicht] | Aktuelles | Service");
            StringAssert.Contains(screen, "Wählen Sie Ihre Adresse aus");
            StringAssert.Contains(screen, "(bar #FF1E6471)");
        }
    }
}
