/*
 * Builds the XAML page, then binds it to the given view model, which ViewModel reads back from
 * BindingContext.
 */
using WasteXApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Info : ContentPage {
        /// <summary>
        /// The cast throws if BindingContext is later replaced by another type.
        /// </summary>
        public InfoViewModel ViewModel => (InfoViewModel)BindingContext;

        public Info(InfoViewModel viewModel) {
            InitializeComponent();

            BindingContext = viewModel;
        }
    }
}
