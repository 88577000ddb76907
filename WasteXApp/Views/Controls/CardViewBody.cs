using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
    /// <summary>
    /// The padded content area of a CardView.
    /// </summary>
    public class CardViewBody : ContentView
    {
        public CardViewBody()
        {
            Padding = new Thickness(16, 8);
        }
    }
}
