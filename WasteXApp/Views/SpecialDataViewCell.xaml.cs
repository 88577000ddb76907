/*
 * A list cell that re-measures itself whenever a Schedule or Main instance sends the
 * "UpdateLayout" message.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SpecialDataViewCell : ViewCell
	{
		public SpecialDataViewCell ()
		{
			InitializeComponent ();
            MessagingCenter.Subscribe<Schedule>(this, "UpdateLayout", Callback);
            MessagingCenter.Subscribe<Main>(this, "UpdateLayout", Callback);
        }

        private void Callback(object sender)
        {
            // Asks the containing list to recompute this cell's height after its content changes.
            ForceUpdateSize();
        }
    }
}
