/*
 * Writes the app's log messages to Android's logcat at four levels. Each entry is tagged with the
 * application's package name so entries can be filtered by app.
 */
using Android.App;
using Android.Util;
using WasteXApp.Services;

namespace AndroidClassLibrary.Services
{
    public class AndroidLog : ILog
    {
        public void Debug(string message)
        {
            Log.Debug(Application.Context.PackageName, message);
        }

        public void Information(string message)
        {
            Log.Info(Application.Context.PackageName, message);
        }

        public void Warning(string message)
        {
            Log.Warn(Application.Context.PackageName, message);
        }

        public void Error(string message)
        {
            Log.Error(Application.Context.PackageName, message);
        }
    }
}
