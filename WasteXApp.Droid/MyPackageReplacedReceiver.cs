/*
 * Handles the broadcast sent after this app is replaced by an update. The base class restores
 * reminders first. App.PrepareUpgrade then starts on the thread pool without being awaited, so
 * OnReceiveAction returns before the upgrade finishes. Errors inside the task are logged and
 * reported there, while errors in starting it are reported and rethrown to BroadcastReceiverBase.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WasteXApp.Extensions;

namespace WasteXApp.Droid
{
    [BroadcastReceiver(
        Enabled = true,
        Exported = true,
        Name = "com.dralaren.muellman.WasteXApp.Droid.MyPackageReplacedReceiver")]
    [IntentFilter(new[] { Intent.ActionMyPackageReplaced })]
    public class MyPackageReplacedReceiver : RestoreRemindersReceiverBase
    {
        public override void OnReceiveAction(Context context, Intent intent)
        {
            try
            {
                // This runs synchronously, so reminder restoration finishes before PrepareUpgrade
                // starts.
                base.OnReceiveAction(context, intent);

                // Captured into locals so the background task can still log them after this method
                // has returned.
                var className = GetType().Name;
                var packageName = context.PackageName;
                var action = intent?.Action;

                try
                {
                    Task.Run(async () =>
                    {
                        // This catch logs and reports PrepareUpgrade failures and then swallows
                        // them, so the FireAndForgetSafeAsync handler below only gets what escapes
                        // this block.
                        try
                        {
                            Log.Info(packageName, $"{className} (Action: {action}): Run: Before PrepareUpgrade");
                            Console.WriteLine("Before PrepareUpgrade");

                            await App.Instance.PrepareUpgrade();

                            Log.Info(packageName, $"{className} (Action: {action}): Run: After PrepareUpgrade");
                            Console.WriteLine("After PrepareUpgrade");
                        }
                        catch (Exception ex)
                        {
                            Log.Error(packageName, $"{className} (Action: {action}) - Exception: {ex}, StackTrace = {ex.StackTrace}");
                            try
                            {
                                Crashes.TrackError(ex);
                            }
                            catch { }
                        }
                    }).FireAndForgetSafeAsync((e) =>
                    {
                        Log.Error(packageName, $"{className} (Action: {action}) - Exception: {e}, StackTrace = {e.StackTrace}");
                        try
                        {
                            Crashes.TrackError(e);
                        }
                        catch { }
                    });
                }
                catch (Exception ex)
                {
                    Log.Error(packageName, $"{className} (Action: {action}) - Exception: {ex}, StackTrace = {ex.StackTrace}");
                    try
                    {
                        Crashes.TrackError(ex);
                    }
                    catch { }
                    // Rethrown so the outer catch and BroadcastReceiverBase also handle it, which
                    // means Crashes may record it more than once.
                    throw;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                try
                {
                    Crashes.TrackError(ex);
                }
                catch { }
                throw;
            }
        }
    }
}
