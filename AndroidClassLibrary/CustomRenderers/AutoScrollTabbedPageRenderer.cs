/*
 * Chooses between scrolling and fixed-width tabs for the app's auto-scroll tabbed page on Android,
 * after the base renderer has built its native views. The choice is made each time the element
 * changes. It depends on the tab count and on whether the user's font scale makes text larger than
 * the display density.
 */
using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.Core.Content;
using Google.Android.Material.Tabs;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(WasteXApp.Views.Controls.AutoScrollTabbedPage), typeof(AndroidClassLibrary.CustomRenderers.AutoScrollTabbedPageRenderer))]

namespace AndroidClassLibrary.CustomRenderers
{
    public class AutoScrollTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        public AutoScrollTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TabbedPage> e)
        {
            base.OnElementChanged(e);

            // Expects the base renderer to place the TabLayout at child index 1; the cast throws
            // if another view is there.
            var tabLayout = (TabLayout)ViewGroup.GetChildAt(1);
            float scaledDensity = Application.Context.Resources.DisplayMetrics.ScaledDensity;
            float density = Application.Context.Resources.DisplayMetrics.Density;
            // Enlarged system fonts make scaledDensity exceed density, so fewer tabs then scroll.
            // For example, 3 tabs at density 2.0 and scaledDensity 2.6 scroll, while 3 tabs at
            // equal densities stay fixed.
            if (tabLayout.TabCount > 4 || (tabLayout.TabCount > 2 && scaledDensity > density))
            {
                if (tabLayout.TabMode != TabLayout.ModeScrollable)
                {
                    tabLayout.TabMode = TabLayout.ModeScrollable;
                }
            }
            else
            {
                if (tabLayout.TabMode != TabLayout.ModeFixed)
                {
                    tabLayout.TabMode = TabLayout.ModeFixed;
                }
            }
        }
    }
}
