/*
 * Binds the Service page to a new ServiceViewModel created with the page.
 */
using WasteXApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Service : ContentPage
    {
        public Service()
        {
            InitializeComponent();
            BindingContext = new ServiceViewModel();
        }
    }
}
