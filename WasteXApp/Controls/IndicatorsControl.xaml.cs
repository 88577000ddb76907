/*
 * Code-behind for a XAML content view that only loads its compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Controls {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class IndicatorsControl : ContentView {
		public IndicatorsControl () {
			InitializeComponent ();
		}
	}
}
