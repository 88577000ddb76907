using System;
using System.ComponentModel;
using System.Windows.Input;
using WasteXApp.Helper;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The cards and notices of the Home page; Refresh reads the stored settings again.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        ScheduleViewModel _scheduleViewModel;

        public HomeViewModel()
        {
            FilterViewCommand = new Command(async () => await App.Instance.GlobalActions.FilterView());
            RemindCommand = new Command(async () => await App.Instance.GlobalActions.Remind());
            SelectAddressCommand = new Command(async () => await App.Instance.GlobalActions.SelectAddress());
            OpenAppSettingsComand = new Command(App.Instance.GlobalActions.OpenAppSettings);

            // Coming back from the app settings or a permission request may unblock notifications.
            App.AppEvents.AppResume += (sender, e) => Refresh();
            App.AppEvents.PermissionsChanged += (sender, e) => Refresh();
        }

        public bool IsAddressSelected => UserSettings.SelectedAddress.Id > 0;
        public string SelectedAddressName => UserSettings.SelectedAddress.Name;
        public bool CanFilter => IsAddressSelected;
        public bool CanRemind => IsAddressSelected;
        public bool ShowWelcomeCard => !IsAddressSelected;
        public bool ShowNextEventsCard => IsAddressSelected;

        /// <summary>
        /// The notice asks to choose the address again, so it shows until one is chosen.
        /// </summary>
        public bool HasLastAppUpdateFailed => App.Instance.LocalStorage.LastAppUpdateFailed && !IsAddressSelected;

        public bool IsReminderServiceBlocked =>
            Application.Current.Properties.TryGetValue("ReminderIsActive", out var isActive) && (bool)isActive
            && !App.ReminderService.HasPermissions();

        /// <summary>
        /// From the loaded schedule: the server offers the next year's dates for the address.
        /// </summary>
        public bool IsNewYearAvailable => IsAddressSelected && _scheduleViewModel?.IsNewYearAvailable == true;

        public string CustomerServiceName => AppSettings.GetString("CustomerServiceName");
        public string WelcomeTitle => "Willkommen";
        public string WelcomeMessage => "Wählen Sie Ihre Adresse aus, damit Ihnen Ihre nächsten Abfuhrtermine angezeigt werden können.";
        public bool HasNewsFeed => !string.IsNullOrWhiteSpace(AppSettings.GetString("DefaultCustomerNewsFeed"));

        public ICommand FilterViewCommand { get; }
        public ICommand RemindCommand { get; }
        public ICommand SelectAddressCommand { get; }
        public ICommand OpenAppSettingsComand { get; }

        public void Refresh()
        {
            // Follows the schedule view model of the current address for IsNewYearAvailable.
            if (_scheduleViewModel != App.ScheduleViewModel)
            {
                if (_scheduleViewModel != null)
                    _scheduleViewModel.PropertyChanged -= ScheduleViewModel_PropertyChanged;
                _scheduleViewModel = App.ScheduleViewModel;
                if (_scheduleViewModel != null)
                    _scheduleViewModel.PropertyChanged += ScheduleViewModel_PropertyChanged;
            }

            // Subscribed here rather than in the constructor, so this runs after Main has swapped
            // the schedule view model on an update.
            App.AppEvents.UpdateOccurred -= AppEvents_UpdateOccurred;
            App.AppEvents.UpdateOccurred += AppEvents_UpdateOccurred;

            foreach (var name in new[] { nameof(IsAddressSelected), nameof(SelectedAddressName), nameof(CanFilter), nameof(CanRemind),
                nameof(ShowWelcomeCard), nameof(ShowNextEventsCard), nameof(HasLastAppUpdateFailed), nameof(IsReminderServiceBlocked),
                nameof(IsNewYearAvailable), nameof(CustomerServiceName), nameof(HasNewsFeed) })
            {
                OnPropertyChanged(name);
            }
        }

        void AppEvents_UpdateOccurred(object sender, EventArgs e)
        {
            Refresh();
        }

        void ScheduleViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ScheduleViewModel.IsNewYearAvailable))
                OnPropertyChanged(nameof(IsNewYearAvailable));
        }
    }
}
