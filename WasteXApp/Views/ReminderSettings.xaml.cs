/*
 * Loads the reminder settings from the application's persisted Properties dictionary into the
 * page's controls, and stores the current control value for any key that is missing. Each control
 * handler writes to the same key the constructor reads (ReminderIsActive, ReminderDayOffset,
 * ReminderTimeTicks, SoundIsActive) and saves it at once. Whenever the page disappears, all
 * reminders are removed and are re-added from the schedule's event days only if the reminder
 * switch is on. If notification permission is missing, the page requests it, and a refusal shows
 * an alert.
 */
using System;
using System.Threading.Tasks;
using WasteXApp.Models;
using WasteXApp.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Application;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderSettings : ContentPage
    {
        /// <summary>
        /// Set by GetPermissionsAsync when permission is refused, and read and cleared by the next
        /// OnDisappearing.
        /// </summary>
        private bool _isContinuingNavigation;

        public ReminderSettings()
        {
            InitializeComponent();

            // Wait blocks the constructor until loading finishes, so the controls hold the
            // restored values before the page is shown. Defaults are written to Properties here
            // without calling SavePropertiesAsync.
            Task.Run(() =>
            {
                if (Current.Properties.ContainsKey("ReminderIsActive"))
                {
                    // Each cast expects the type its handler stores: bool for the switches, double
                    // for the stepper offset and long for the time ticks.
                    reminderSwitch.On = (bool) Current.Properties["ReminderIsActive"];
                }

                if (Current.Properties.ContainsKey("ReminderDayOffset"))
                {
                    var dayOffset = (double) Current.Properties["ReminderDayOffset"];
                    dayOffsetStepper.Value = dayOffset;
                    // An offset of 1 selects the singular label; 2 or more selects the plural.
                    stepperUnitLabel.Text = dayOffset == 1 ? "Tag\r\nvorher" : "Tage\r\nvorher";
                }
                else
                {
                    // Default offset is 1
                    Current.Properties["ReminderDayOffset"] = dayOffsetStepper.Value;
                }

                if (Current.Properties.ContainsKey("ReminderTimeTicks"))
                {
                    var timeTicks = (long) Current.Properties["ReminderTimeTicks"];
                    // The time is kept as ticks, so the 5 PM default is stored as 612,000,000,000
                    // (17 × 3600 s × 10,000,000).
                    timePicker.Time = TimeSpan.FromTicks(timeTicks);
                }
                else
                {
                    // Default time is 5 PM
                    timePicker.Time = new TimeSpan(hours: 17, minutes: 0, seconds: 0);
                    Current.Properties["ReminderTimeTicks"] = timePicker.Time.Ticks;
                }

                if (Current.Properties.ContainsKey("SoundIsActive"))
                {
                    soundSwitch.On = (bool) Current.Properties["SoundIsActive"];
                }
                else
                {
                    Current.Properties["SoundIsActive"] = soundSwitch.On;
                }

                // Both captions are set after every value is loaded, so they match the restored
                // state.
                stepperValueLabel.Text = dayOffsetStepper.Value.ToString();
                SynchronizeReminderSwitchText();
            }).Wait();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing first means a switched-off reminder leaves nothing scheduled, and it keeps
            // the add below from stacking on earlier reminders.
            App.ReminderService.RemoveAllReminders();

            // This is set when the "blocked" alert is shown. The alert, or the settings app it
            // opens, makes the page disappear again. That one extra pass adds the reminders back
            // without asking again and resets the flag.
            if (_isContinuingNavigation)
            {
                _isContinuingNavigation = false;
                if (reminderSwitch.On)
                    App.ReminderService.AddAllReminders(App.ScheduleViewModel.EventDays);
                // Returning here skips the permission check, so the user is not prompted again in
                // a loop.
                return;
            }

            if (reminderSwitch.On)
            {
                App.ReminderService.AddAllReminders(App.ScheduleViewModel.EventDays);

                // OnDisappearing cannot await, so the permission request runs in the background
                // after the page has left.
                if (!App.ReminderService.HasPermissions())
                    GetPermissionsAsync().FireAndForgetSafeAsync();
            }
        }

        private async Task GetPermissionsAsync()
        {
            // When permission is granted, reminders are added again and the rest of the app is
            // notified through OnPermissionsChanged.
            if (await App.ReminderService.RequestPermissions())
            {
                App.ReminderService.AddAllReminders(App.ScheduleViewModel.EventDays);
                App.AppEvents.OnPermissionsChanged();
            }
            else
            {
                // The flag is set before the alert because the alert, or the settings app it
                // opens, can make the page disappear again.
                _isContinuingNavigation = true;

                var isIOS = Device.RuntimePlatform == Device.iOS;
                var title = isIOS
                    ? "Mitteilungen blockiert"
                    : "Benachrichtigungen blockiert";
                var message = isIOS
                    ? "Derzeit werden sämtliche Mitteilungen der App blockiert.\r\nSolange Mitteilungen blockiert werden, kann die App Sie nicht an Abfuhrtermine erinnern.\r\n\r\nUm Mitteilungen für die App zu aktivieren, tippen Sie auf \"Aktivieren\", um die App-Einstellungen zu öffnen.\r\nGehen Sie dann auf \"Mitteilungen\" und aktivieren Sie alle Mitteilungen."
                    : "Derzeit werden sämtliche Benachrichtigungen der App blockiert.\r\nSolange Benachrichtigungen blockiert werden, kann die App Sie nicht an Abfuhrtermine erinnern.\r\n\r\nUm Benachrichtigungen für die App zu aktivieren, tippen Sie auf \"Aktivieren\", um die App-Einstellungen zu öffnen.\r\nGehen Sie dann auf \"Benachrichtigungen\" und aktivieren Sie alle Benachrichtigungen.";

                var activateSettings = await App.Instance.DisplayAlert(title, message, "Aktivieren", "Ignorieren");
                if (activateSettings)
                {
                    App.Instance.OpenSettings();
                }
            }
        }

        private async void dayOffsetStepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            stepperValueLabel.Text = e.NewValue.ToString();
            stepperUnitLabel.Text = e.NewValue == 1 ? "Tag vorher" : "Tage vorher";

            // The raw double is stored, which matches the cast in the constructor.
            Current.Properties["ReminderDayOffset"] = e.NewValue;
            await Current.SavePropertiesAsync();
        }

        private async void wasteTypesSelectionPageButton_Clicked(object sender, EventArgs e)
        {
            // WasteTypes is awaited, so the repository property returns a task.
            var wasteTypes = await App.UnitOfWork.WasteTypesRepo.WasteTypes;
            await Navigation.PushAsync(new WasteTypesSelectionPage<WasteType>(wasteTypes));
        }

        private async void reminderSwitch_OnChanged(object sender, ToggledEventArgs e)
        {
            Current.Properties["ReminderIsActive"] = e.Value;
            SynchronizeReminderSwitchText();

            await Current.SavePropertiesAsync();
        }

        private void SynchronizeReminderSwitchText()
        {
            reminderSwitch.Text = reminderSwitch.On
                ? "Erinnerung eingeschaltet"
                : "Erinnerung ausgeschaltet";
        }

        private async void timePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every picker property, so only changes to Time are
            // persisted.
            if (e.PropertyName.Equals("Time"))
            {
                Current.Properties["ReminderTimeTicks"] = timePicker.Time.Ticks;

                await Current.SavePropertiesAsync();
            }
        }

        private async void soundSwitch_OnChanged(object sender, ToggledEventArgs e)
        {
            // Only the setting is stored here; how the reminder service uses it is decided
            // elsewhere.
            Current.Properties["SoundIsActive"] = e.Value;

            await Current.SavePropertiesAsync();
        }
    }
}
