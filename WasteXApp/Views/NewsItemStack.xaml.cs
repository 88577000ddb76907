/*
 * Stack layout whose children come entirely from its compiled XAML, with no code-behind logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewsItemStack : StackLayout
	{
		public NewsItemStack()
		{
			InitializeComponent();
		}
	}
}
