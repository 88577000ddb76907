/*
 * A zero-padding Frame styled by platform: iOS hides shadow, outline and background and adds a top
 * margin; Android gets white background and uniform margin.
 */
using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
	public class CardView : Frame
	{
		public CardView()
		{
			Padding = 0;

			if (Device.RuntimePlatform == Device.iOS)
			{
				// lose default frame's border/shadow
				HasShadow = false;
				OutlineColor = Color.Transparent;
				BackgroundColor = Color.Transparent;

				// space below NavigationBar
				Margin = new Thickness(0, 32, 0, 0);
			}
			else if (Device.RuntimePlatform == Device.Android)
			{
				BackgroundColor = Color.White;
				Margin = 8;
			}
		}
	}
}
