using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
    /// <summary>
    /// The heading of a CardView, in the theme's CardViewTitleTextStyle.
    /// </summary>
    public class CardViewTitle : Label
    {
        public CardViewTitle()
        {
            Margin = new Thickness(16, 8, 16, 0);
            SetDynamicResource(StyleProperty, "CardViewTitleTextStyle");
        }
    }
}
