using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Android.StandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WasteXApp;
using WasteXApp.Droid;
using WasteXApp.Shared.Helper;

[assembly: DoNotParallelize]

namespace WasteApp
{
    /// <summary>
    /// Runs the web API replacement at the address of the app's own setting, with a copy of its data
    /// file that a test may change.
    /// </summary>
    [TestClass]
    public static class WebApi
    {
        static Process _server;

        public static Uri BaseUri => new Uri(new ResourcesHelper().GetString("WebApiBaseUri"));

        public static string DataFile { get; private set; }

        [AssemblyInitialize]
        public static void Initialize(TestContext context)
        {
            DataFile = Path.Combine(Path.GetTempPath(), $"wasteapi-{Guid.NewGuid():N}.json");
            File.Copy(Path.Combine(ServerFolder, "data.json"), DataFile);
            Start();
        }

        [AssemblyCleanup]
        public static void Stop()
        {
            _server?.Kill();
            _server?.WaitForExit();
            _server = null;
        }

        public static void Start()
        {
            var urls = $"{BaseUri.Scheme}://{BaseUri.Host}:{BaseUri.Port}";
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(ServerFolder, "WasteApi.dll")}\" --urls {urls} --data \"{DataFile}\"") { RedirectStandardOutput = true });
            for (var i = 0; i < 100 && !IsListening(); i++)
                Thread.Sleep(100);
            // A first request, so that the app's requests do not wait for the server to warm up.
            using (var client = new HttpClient())
                client.GetStringAsync(new Uri(BaseUri, "v2.0/AddressDirectory/1003/TourSchedule?iconSize=84")).Wait();
        }

        static bool IsListening()
        {
            try
            {
                using (new TcpClient(BaseUri.Host, BaseUri.Port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// The server's build output beside this one's: stubs/WasteApi/bin/{configuration}/net10.0.
        /// </summary>
        static string ServerFolder
        {
            get
            {
                var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var root = output;
                while (!File.Exists(Path.Combine(root.FullName, "WasteXApp.sln")))
                    root = root.Parent;
                return Path.Combine(root.FullName, "stubs", "WasteApi", "bin", output.Parent.Name, output.Name);
            }
        }
    }

    /// <summary>
    /// Each test starts a new phone and launches MainActivity, as a user taps the app's icon.
    /// </summary>
    public abstract class AppTest
    {
        [TestInitialize]
        public void Launch()
        {
            Phone.Start(Path.Combine(Path.GetTempPath(), $"device-{Guid.NewGuid():N}"));
            App.Instance?.Properties.Clear();
            Relaunch();
        }

        protected static void Relaunch()
        {
            Phone.Launch<MainActivity>();
            Idle();
        }

        /// <summary>
        /// Runs the main thread until the app has had a quiet while, long enough for a web request.
        /// </summary>
        protected static void Idle()
        {
            MainThread.RunUntilIdle(quietMs: 700);
        }

        protected static string Tap(string text)
        {
            Screen.Tap(text);
            Idle();
            return Screen.Print();
        }

        /// <summary>
        /// From Home: "Adresse auswählen", then each name of the path down to the leaf.
        /// </summary>
        protected static string ChooseAddress(params string[] path)
        {
            var screen = Tap("Adresse auswählen");
            foreach (var name in path)
                screen = Tap(name);
            return screen;
        }
    }
}
