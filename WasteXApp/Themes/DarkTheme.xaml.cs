/*
 * Code-behind for a resource dictionary whose contents come from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DarkTheme : ResourceDictionary
	{
		public DarkTheme ()
		{
			// Populates this dictionary from its compiled XAML markup.
			InitializeComponent ();
		}
	}
}
