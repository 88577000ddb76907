/*
 * Downloads the RSS feed named in the app settings and fills FeedItems with one NewsItem per item
 * element, taking its title and description. LoadItemsCommand starts the load, IsBusy keeps a
 * second run from starting while one is going, and HasError reports a failed download or parse.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using WasteXApp.Helper;
using WasteXApp.Services;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The items of the customer's RSS news feed (setting "DefaultCustomerNewsFeed").
    /// </summary>
    public class NewsViewModel : BaseViewModel
    {
        public NewsViewModel()
        {
            LoadItemsCommand = new Command(async () => await LoadItemsAsync());
        }

        public ObservableCollection<NewsItem> FeedItems { get; } = new ObservableCollection<NewsItem>();

        public ICommand LoadItemsCommand { get; }

        async Task LoadItemsAsync()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            HasError = false;
            try
            {
                var feed = await new WebApiClient().GetString(new Uri(AppSettings.GetString("DefaultCustomerNewsFeed")));
                // Cleared after the download, so a failed download keeps the old items, while a
                // feed that fails to parse leaves the list empty.
                FeedItems.Clear();
                // Descendants finds item elements at any depth, and a missing title or description
                // becomes null through the string cast.
                foreach (var item in XDocument.Parse(feed).Descendants("item"))
                    FeedItems.Add(new NewsItem { Title = (string)item.Element("title"), Caption = (string)item.Element("description") });
            }
            catch (Exception exception)
            {
                App.Log.Error(exception.ToString());
                HasError = true;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    public class NewsItem
    {
        public string Title { get; set; }
        public string Caption { get; set; }
    }
}
