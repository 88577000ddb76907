/*
 * Binds the news page to the NewsViewModel passed in, and starts a load when the page appears with
 * no items and no load running.
 */
using WasteXApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class News : ContentPage
    {
        NewsViewModel ViewModel => (NewsViewModel)BindingContext;

        public News(NewsViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Home may have loaded the feed already.
            if (!ViewModel.IsBusy && ViewModel.FeedItems.Count == 0)
                ViewModel.LoadItemsCommand.Execute(null);
        }
    }
}
