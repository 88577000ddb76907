using System.Windows.Input;
using WasteXApp.Helper;
using WasteXApp.Views;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The Service tab: who runs the collection for the customer, and the way to the app's Info page.
    /// </summary>
    public class ServiceViewModel : BaseViewModel
    {
        public ServiceViewModel()
        {
            InfoCommand = new Command(async () => await App.Instance.Navigation.PushAsync(new Info(new InfoViewModel())));
        }

        public string CustomerName => AppSettings.GetString("CustomerName");
        public string CustomerServiceName => AppSettings.GetString("CustomerServiceName");

        public ICommand InfoCommand { get; }
    }
}
