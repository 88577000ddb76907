/*
 * The common entry for the app's receivers. Each broadcast ensures the app is configured, applies
 * pending AppUpdate steps, and then calls the subclass's OnReceiveAction. A failure is logged
 * under the package name, then written to the console, reported to App Center Crashes and
 * rethrown.
 */
using System;
using Android.Content;
using Microsoft.AppCenter.Crashes;
using WasteXApp.Services;

namespace WasteXApp.Droid
{
    public abstract class BroadcastReceiverBase : BroadcastReceiver
    {
        public abstract void OnReceiveAction(Context context, Intent intent);

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var className = GetType().Name;
                var packageName = context.PackageName;
                // The intent may be null, so the action is read null-safely and only used for
                // logging.
                var action = intent?.Action;

                Android.Util.Log.Info("WasteXApp", $"{className} (Action: {action})");

                try
                {
                    Android.Util.Log.Info(packageName, $"{className} (Action: {action}): Begin");

                    // No activity getter or follow-up is passed, because a receiver can run with
                    // no UI. Initialize only sets up while App.Instance is null.
                    AppConfig.Instance.Initialize(context, null, null);

                    Android.Util.Log.Info(packageName, $"{className} (Action: {action}): AppUpdate.ApplyAll()");
                    AppUpdate.ApplyAll();

                    Android.Util.Log.Info(packageName, $"{className} (Action: {action}): OnReceiveAction()");
                    OnReceiveAction(context, intent);
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Error(packageName, $"{className} (Action: {action}) - Exception: {ex}, StackTrace = {ex.StackTrace}");
                    throw;
                }

                Android.Util.Log.Info(packageName, $"{className} (Action: {action}): End");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                try
                {
                    // A failure while reporting is swallowed, so the original exception is the one
                    // rethrown.
                    Crashes.TrackError(ex);
                }
                catch { }
                throw;
            }

        }
    }
}
