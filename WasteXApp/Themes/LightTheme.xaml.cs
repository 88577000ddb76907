/*
 * Code-behind for a resource dictionary theme that only loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Themes {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LightTheme : ResourceDictionary {
		public LightTheme () {
			InitializeComponent ();
		}
	}
}
