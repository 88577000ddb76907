/*
 * Checks what a fresh launch shows: the fixed tab bar without a schedule tab, the welcome card and
 * the bar colour. A larger font scale makes the three tabs scroll. A stopped server gives a banner
 * that goes away once the server runs again.
 */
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

        [TestMethod]
        public void EnlargedFontScaleMakesThreeTabsScroll()
        {
            // The font scale is ScaledDensity over Density, so this sets it to 1.3; Relaunch is
            // needed before the layout uses it.
            Phone.Profile.ScaledDensity = Phone.Profile.Density * 1.3f;
            Relaunch();

            StringAssert.Contains(Screen.Print(), "tabs (scrollable): [Übersicht] | Aktuelles | Service");
        }

        [TestMethod]
        public void StoppedServerShowsBannerUntilItIsBack()
        {
            WebApi.Stop();
            try
            {
                Relaunch();
                StringAssert.Contains(Screen.Print(), "Der Server ist momentan nicht erreichbar.");
            }
            finally
            {
                WebApi.Start();
            }
            // A new launch after the restart shows that the banner is not kept.
            Relaunch();
            Assert.IsFalse(Screen.Print().Contains("nicht erreichbar"));
        }
    }
}
