/*
 * A StackLayout whose child views come from its XAML markup, which is compiled and loaded when the
 * constructor runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecialDataStack : StackLayout
    {
        public SpecialDataStack()
        {
            InitializeComponent();
        }
    }
}
