/*
 * Shows a banner layout while the device has no network or the web API host cannot be reached, and
 * hides it once both are fine. Connectivity change events and a host reachability check each
 * update one of two labels, and each hides the whole layout only when the other label is not
 * showing.
 */
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using WasteXApp.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotConnected : StackLayout
    {
        public NotConnected()
        {
            InitializeComponent();


            IsVisible = !CrossConnectivity.Current.IsConnected;
            offlineLabel.IsVisible = !CrossConnectivity.Current.IsConnected;

            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

            PingWebApiHost();
        }

        private async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                IsVisible = true;
                offlineLabel.IsVisible = true;
            }
            else
            {
                // The offline label must be hidden before the ping, because PingWebApiHost reports
                // the server as down only when that label is not visible.
                offlineLabel.IsVisible = false;

                await PingWebApiHost();

                if (!serverDownLabel.IsVisible)
                {
                    IsVisible = false;
                }
            }
        }

        private async Task PingWebApiHost()
        {
            // Probes the host and port of the API base URI, with a 5000 ms timeout.
            var connectionResult = await CrossConnectivity.Current.IsRemoteReachable(AppSettings.WebApiBaseUri.Host, AppSettings.WebApiBaseUri.Port, 5000);

            // While offline, the server-down label is cleared instead of shown, so only one reason
            // appears at a time.
            if (!connectionResult && !offlineLabel.IsVisible)
            {
                IsVisible = true;
                serverDownLabel.IsVisible = true;
            }
            else
            {
                serverDownLabel.IsVisible = false;

                if (!offlineLabel.IsVisible)
                {
                    IsVisible = false;
                }
            }

        }

    }
}
