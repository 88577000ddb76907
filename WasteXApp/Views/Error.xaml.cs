/*
 * StackLayout-based view whose child elements are defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Error : StackLayout
	{
		public Error ()
		{
			// Builds the child views from the compiled XAML.
			InitializeComponent ();
		}
	}
}
