using System.Windows.Input;
using WasteXApp.Helper;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The Info page: app, customer, version and the chosen address node; ResetCommand returns the
    /// app to its first-start state.
    /// </summary>
    public class InfoViewModel : BaseViewModel
    {
        public InfoViewModel()
        {
            ResetCommand = new Command(Reset);
        }

        public string AppName => AppSettings.GetString("AppName");
        public string CustomerName => AppSettings.GetString("CustomerName");
        public string Version => App.Instance.AppInformation.Version;
        public int AddressDirectoryNodeId => UserSettings.SelectedAddress.Id;

        public ICommand ResetCommand { get; }

        void Reset()
        {
            App.ReminderService.RemoveAllReminders();
            App.Instance.LocalStorage.Clear();
            App.Instance.LocalStorage.Commit();

            // A new main page starts without the schedule tab, so Home shows the welcome card.
            App.Instance.InitializeMainPage();
        }
    }
}
