// Stand-in for Microsoft.AppCenter (AppCenter, Analytics, Crashes): analytics and crash reporting
// are not rebuilt; what the app hands in is written to the log (the console).
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            Console.WriteLine($"[AppCenter] Start {appSecret}: {string.Join(", ", services.Select(s => s.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.WriteLine($"[AppCenter] Event: {name}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.WriteLine($"[AppCenter] Error: {exception.GetType().Name}: {exception.Message}");
        }
    }
}
