/*
 * A receiver base that re-schedules all saved reminders when a broadcast arrives. If restoring
 * throws, the saved reminders are discarded and UpgradeLegacyRemindersFailed is committed to local
 * storage. The error is reported but not rethrown, so the broadcast still completes normally.
 */
using System;
using Android.Content;
using Microsoft.AppCenter.Crashes;

namespace WasteXApp.Droid
{
    public class RestoreRemindersReceiverBase : BroadcastReceiverBase
    {
        public override void OnReceiveAction(Context context, Intent intent)
        {
            try
            {
                var className = GetType().Name;
                var packageName = context.PackageName;
                var action = intent?.Action;



                try
                {
                    Android.Util.Log.Info(packageName, $"{className} (Action: {action}): ReminderService.RestoreAllReminders()");
                    App.ReminderService.RestoreAllReminders(false);
                }
                catch (Exception ex)
                {
                    try
                    {
                        Android.Util.Log.Error(packageName, $"{className} (Action: {action}) - Exception: {ex}, StackTrace = {ex.StackTrace}");
                        // Cleanup runs in order: drop the saved reminders, then set and commit the
                        // failure flag. If any step throws, the remaining steps are skipped and
                        // only that error is logged and reported.
                        App.ReminderService.DiscardAllSavedReminders();

                        App.Instance.LocalStorage.UpgradeLegacyRemindersFailed = true;
                        App.Instance.LocalStorage.Commit();
                    }
                    catch (Exception ex1)
                    {
                        Android.Util.Log.Error(packageName, $"{className} (Action: {action}) - Exception: {ex1}, StackTrace = {ex1.StackTrace}");
                        try
                        {
                            Crashes.TrackError(ex1);
                        }
                        catch { }
                    }

                    try
                    {
                        // The original restore error is reported after cleanup and then swallowed.
                        Crashes.TrackError(ex);
                    }
                    catch { }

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
                // Only errors outside the restore attempt reach here and are rethrown, such as
                // reading context.PackageName on a null context.
                throw;
            }
        }
    }
}
