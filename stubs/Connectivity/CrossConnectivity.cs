// Stand-in for Xam.Plugin.Connectivity: network availability from System.Net.NetworkInformation,
// reachability by a real TCP connect.
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        static readonly Lazy<CrossConnectivity> _current = new Lazy<CrossConnectivity>(() => new CrossConnectivity());

        public static CrossConnectivity Current => _current.Value;

        bool _lastConnected;

        CrossConnectivity()
        {
            _lastConnected = IsConnected;
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => OnConnectivityChanged();
            NetworkChange.NetworkAddressChanged += (sender, e) => OnConnectivityChanged();
        }

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// True while any network interface other than loopback is up.
        /// </summary>
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        void OnConnectivityChanged()
        {
            var isConnected = IsConnected;
            if (isConnected == _lastConnected)
                return;
            _lastConnected = isConnected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = isConnected });
        }
    }
}
