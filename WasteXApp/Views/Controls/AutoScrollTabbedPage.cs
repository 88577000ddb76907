using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
    /// <summary>
    /// A tabbed page in the theme's tab bar colours; on Android its renderer makes the tabs
    /// scrollable when they do not fit.
    /// </summary>
    public class AutoScrollTabbedPage : TabbedPage
    {
        public AutoScrollTabbedPage()
        {
            SetDynamicResource(BarBackgroundColorProperty, "TabBarBackgroundColor");
            SetDynamicResource(BarTextColorProperty, "TabBarTextColor");
        }
    }
}
