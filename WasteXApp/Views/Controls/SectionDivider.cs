using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
    /// <summary>
    /// A thin line between the sections of a CardView.
    /// </summary>
    public class SectionDivider : BoxView
    {
        public SectionDivider()
        {
            HeightRequest = 1;
            SetDynamicResource(ColorProperty, "TextTernaryColor");
        }
    }
}
