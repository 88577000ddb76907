/*
 * Code-behind for the home page that fills its cards from view models shared through App and keeps
 * them current. On each appearance it refreshes the home view model. When an address is selected
 * it binds the next upcoming event day from the schedule; when a news feed exists it binds the
 * first news item. Each source loads only when it is idle and empty. Collection, property and app
 * events re-run the binding and toggle between a no-data label and the event-day view. Tapping a
 * card switches the enclosing TabbedPage to the tab whose view model type matches.
 */
using System;
using System.Linq;
using WasteXApp.Extensions;
using WasteXApp.ViewModels;
using Xamarin.Forms;

namespace WasteXApp.Views
{
    public partial class Home
    {
        /// <summary>
        /// The constructor sets BindingContext to the app's HomeViewModel, so this cast holds
        /// unless something else replaces the context.
        /// </summary>
        private HomeViewModel ViewModel => (HomeViewModel) BindingContext;

        public Home()
        {
            InitializeComponent();
            BindingContext = App.Instance.HomeViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refresh runs before IsAddressSelected and HasNewsFeed are read, so both branches
            // below see whatever it updates.
            ViewModel.Refresh();

            if (ViewModel.IsAddressSelected)
            {
                InitNextEventDayStack();
                
                // OnAppearing can run many times, so each handler is removed before it is added;
                // that keeps one subscription instead of a growing stack of duplicate calls.
                App.AppEvents.AppResume -= AppEvents_AppResume;
                App.AppEvents.AppResume += AppEvents_AppResume;

                App.AppEvents.UpdateOccurred -= AppEvents_UpdateOccurred;
                App.AppEvents.UpdateOccurred += AppEvents_UpdateOccurred;
            }
            
            if (ViewModel.HasNewsFeed)
            {
                newsIsLoadingIndicator.BindingContext = App.NewsViewModel;

                newsIsLoadingIndicator.SetBinding(IsVisibleProperty, "IsBusy");
                newsIsLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
                
                // If the feed is already loaded, bind the first item now. Otherwise the
                // CollectionChanged handler binds it once items arrive.
                if(App.NewsViewModel.FeedItems.Any())
                {
                    SetNewsItemStackBindingContext();
                }
                
                App.NewsViewModel.FeedItems.CollectionChanged -= FeedItems_CollectionChanged;
                App.NewsViewModel.FeedItems.CollectionChanged += FeedItems_CollectionChanged;
                
                // Load only when idle and empty, so returning to the page neither reloads a filled
                // feed nor starts a second concurrent load.
                if (App.NewsViewModel.IsBusy == false && App.NewsViewModel.FeedItems.Count == 0)
                {
                    App.NewsViewModel.LoadItemsCommand.Execute(null);
                }
            }
        }

        private void InitNextEventDayStack()
        {
            // Every later step dereferences ScheduleViewModel, so nothing is bound or subscribed
            // without it.
            if (App.ScheduleViewModel == null)
            {
                return;
            }

            nextEventDayIsLoadingIndicator.BindingContext = App.ScheduleViewModel;
                
            nextEventDayIsLoadingIndicator.SetBinding(IsVisibleProperty, "IsBusy");
            nextEventDayIsLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

            SetEventDayStackBindingContext();
                
            App.ScheduleViewModel.EventDays.CollectionChanged -= EventDays_CollectionChanged;
            App.ScheduleViewModel.EventDays.CollectionChanged += EventDays_CollectionChanged;

            // Same guard as the news feed: a load starts only when the schedule is idle and has no
            // days.
            if (App.ScheduleViewModel.IsBusy == false && App.ScheduleViewModel.EventDays.Count == 0)
            {
                App.ScheduleViewModel.LoadItemsCommand.Execute(null);
            }
                
            App.ScheduleViewModel.PropertyChanged -= ScheduleViewModel_PropertyChanged;
            App.ScheduleViewModel.PropertyChanged += ScheduleViewModel_PropertyChanged;
        }

        private void FeedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Once a first item is bound, the handler detaches itself so later changes don't
            // rebind. The next OnAppearing attaches it again.
            if(SetNewsItemStackBindingContext())
            {
                App.NewsViewModel.FeedItems.CollectionChanged -= FeedItems_CollectionChanged;
            }
        }

        private void EventDays_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Detaches only when the bound day actually changed. If the collection changes but the
            // same upcoming day stays first, the result is false and the handler stays attached.
            if(SetEventDayStackBindingContext())
            {
                App.ScheduleViewModel.EventDays.CollectionChanged -= EventDays_CollectionChanged;
            }
        }

        private bool SetNewsItemStackBindingContext()
        {
            var item = App.NewsViewModel.FeedItems.FirstOrDefault();
            if (item != null)
            {
                firstNewsItem.BindingContext = item;
                return true;
            }
            return false;
        }

        private bool SetEventDayStackBindingContext()
        {
            var context = nextEventDayStack.BindingContext;
            // Comparing Date parts counts an event earlier today: at 18:00 on the 5th, an event at
            // 06:00 on the 5th still qualifies. The first match in collection order wins, and null
            // is bound when nothing qualifies.
            nextEventDayStack.BindingContext = App.ScheduleViewModel?.EventDays.FirstOrDefault(x => x.Date.Date >= DateTime.Now.Date);
            // Reference comparison: null to null, or the same object again, gives false.
            return nextEventDayStack.BindingContext != context;
        }

        private void AppEvents_AppResume(object sender, System.EventArgs e)
        {
            // Resuming may cross midnight, so the upcoming day is chosen again from the loaded
            // days without reloading.
            SetEventDayStackBindingContext();
        }

        private void AppEvents_UpdateOccurred(object sender, System.EventArgs e)
        {
            InitNextEventDayStack();
        }

        private void ScheduleViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // IsBusy is the only schedule property the no-data check reads, so other property
            // changes are ignored.
            if (e.PropertyName.Equals("IsBusy"))
            {
                var nextEventDayStackHasNoData = NextEventDayStackHasNoData();
                noDataLabel.IsVisible = nextEventDayStackHasNoData;
                nextEventDay.IsVisible = !nextEventDayStackHasNoData;
            }
        }

        private bool NextEventDayStackHasNoData()
        {
            // No data means not loading, no upcoming day bound and no new-year dates pending.
            if (App.ScheduleViewModel.IsBusy == false &&
                nextEventDayStack.BindingContext == null &&
                ViewModel.IsNewYearAvailable == false)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Applies the same toggle as the IsBusy handler, keeping the no-data label and the
        /// event-day view mutually exclusive whenever the stack's context changes.
        /// </summary>
        private void nextEventDayStack_BindingContextChanged(object sender, EventArgs e)
        {
            var nextEventDayStackHasNoData = NextEventDayStackHasNoData();
            noDataLabel.IsVisible = nextEventDayStackHasNoData;
            nextEventDay.IsVisible = !nextEventDayStackHasNoData;
        }

        private void CustomerCardView_OnTapped(object sender, EventArgs e)
        {
            ShowTabbedPageByViewModelType(typeof(ServiceViewModel));
        }

        private void EventsCardView_OnTapped(object sender, EventArgs e)
        {
            ShowTabbedPageByViewModelType(typeof(ScheduleViewModel));
        }

        private void NewsCardView_OnTapped(object sender, EventArgs e)
        {
            ShowTabbedPageByViewModelType(typeof(NewsViewModel));
        }

        private void WelcomeCardView_OnTapped(object sender, EventArgs e)
        {
            ViewModel.SelectAddressCommand.Execute(null);
        }

        private void ShowTabbedPageByViewModelType(Type viewModelType)
        {
            try
            {
                TabbedPage tabbedPage = GetTabbedPage();
                // Matches the exact runtime type, so a subclass view model would not match. First
                // throws InvalidOperationException when no child matches; that is caught below and
                // the current tab stays unchanged.
                Page page = tabbedPage.Children
                    .First(p => p.BindingContext.GetType() == viewModelType);
                tabbedPage.CurrentPage = page;
            }
            catch (System.InvalidOperationException)
            {
                Console.WriteLine();
            }
        }

        private TabbedPage GetTabbedPage()
        {
            // Passes Parent as the step and a TabbedPage test as the stop condition, then casts
            // what FollowUntil returns.
            return (TabbedPage) this.FollowUntil<Element>(p => p.Parent, p => p is TabbedPage);
        }
    }
}
