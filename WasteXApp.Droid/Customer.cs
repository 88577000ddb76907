/*
 * An abstract base holding the App Center app secret that AppConfig passes to AppCenter.Start.
 */
using WasteXApp.Shared;

namespace WasteXApp.Droid
{
    public abstract class Customer : SharedCustomerBase
    {
        public const string HockeyAppId = "YOUR_APPCENTER_APP_SECRET";

        protected Customer()
        {
        }
    }
}
