/*
 * Builds the app's main tabbed page and keeps its schedule tab in step with the stored address.
 * The constructor adds an optional news tab and a schedule tab to the pages declared in XAML, then
 * subscribes to app-wide events. Address changes and updates both rebuild the schedule view model;
 * updates also replace the waste-type repository. The back button returns to the first tab before
 * the app may close.
 */
using System;
using System.Linq;
using WasteXApp.Models;
using WasteXApp.ViewModels;
using WasteXApp.Views.Controls;
using Xamarin.Forms;

namespace WasteXApp.Views
{
    public partial class Main : AutoScrollTabbedPage
    {
        Schedule SchedulePage { get; set; } = null;

        public Main(string title)
        {
            InitializeComponent();
            
            this.Title = title;
            // Exposes this page's navigation stack through the app instance.
            App.Instance.Navigation = this.Navigation;

            AddNewsPage();
            AddOrUpdateSchedulePage();

            App.AppEvents.AddressChanged += AppEvents_EventOccured;
            App.AppEvents.UpdateOccurred += AppEvents_EventOccured;
            App.AppEvents.UpdateOccurred += AppEvents_UpdateOccurred;
        }

        private void AppEvents_UpdateOccurred(object sender, EventArgs e)
        {
            App.UnitOfWork.WasteTypesRepo = new Services.WasteTypesRepository();
        }

        void AppEvents_EventOccured(object sender, EventArgs e)
        {
            AddOrUpdateSchedulePage();
        }

        void AddNewsPage()
        {
            if (!string.IsNullOrWhiteSpace(Helper.AppSettings.GetString("DefaultCustomerNewsFeed")))
            {
                // The news tab appears only when a default customer news feed setting is
                // non-blank.
                var newsPage = new News(App.NewsViewModel) { Title = "Aktuelles" };

                if (Device.RuntimePlatform == Device.iOS)
                {
                    newsPage.Icon = "info";
                }

                // Inserting at Count - 1 puts the news tab just ahead of whatever page is
                // currently last.
                this.Children.Insert(Children.Count - 1, newsPage);
            }
        }

        public void AddOrUpdateSchedulePage()
        {
            // Both keys must be present; otherwise the schedule tab is neither created nor
            // updated.
            if (Application.Current.Properties.ContainsKey("AddressId") &&
                Application.Current.Properties.ContainsKey("AddressName"))
            {
                var address = Helper.UserSettings.SelectedAddress;
                address.Id = (int)Application.Current.Properties["AddressId"];
                address.Name = (string)Application.Current.Properties["AddressName"];

                // A fresh view model is built on every call, even when the tab already exists.
                App.ScheduleViewModel = new ScheduleViewModel(address);

                if (this.SchedulePage == null)
                {
                    this.SchedulePage = new Schedule(App.ScheduleViewModel) { Title = "Termine" };

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        this.SchedulePage.Icon = "calendar";
                    }

                    // The tab is created once and placed second; later calls only swap its view
                    // model.
                    this.Children.Insert(1, this.SchedulePage);
                }
                else
                {
                    this.SchedulePage.ViewModel = App.ScheduleViewModel;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.CurrentPage == this.Children.First())
            {
                return base.OnBackButtonPressed(); // Standard (close app) back button behavior
            }
            else
            {
                // Back button was pressed on a subpage
                this.CurrentPage = this.Children.First();

                // Returning true consumes the press, so the app stays open after switching to the
                // first tab.
                return true;
            }
        }
    }
}
