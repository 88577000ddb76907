/*
 * On iOS only, this list cell recomputes its size whenever a Schedule or Main sender publishes an
 * UpdateLayout message; other platforms get no subscription.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDayViewCell : ViewCell
	{
		public EventDayViewCell ()
		{
			InitializeComponent();

			if (Device.RuntimePlatform == Device.iOS)
			{
				MessagingCenter.Subscribe<Schedule>(this, "UpdateLayout", Callback);
				MessagingCenter.Subscribe<Main>(this, "UpdateLayout", Callback);
			}
		}

		void Callback(object sender)
		{
			// The sender is ignored, so an UpdateLayout message from either publisher re-measures
			// this cell.
			ForceUpdateSize();
		}
	}
}
