/*
 * Runs when a reminder notification is dismissed, and removes that reminder from the reminder
 * service.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;

namespace WasteXApp.Droid
{
    [BroadcastReceiver(
        Enabled = true,
        Exported = false,
        Name = "com.dralaren.muellman.WasteXApp.Droid.DismissReminderReceiver")]
    public class DismissReminderReceiver : BroadcastReceiverBase
    {
        public override void OnReceiveAction(Context context, Intent intent)
        {
            // The id comes from AlarmReceiver's delete intent, and a missing extra yields 0.
            var reminderId = intent.GetIntExtra(AlarmReceiver.ReminderIdExtraName, 0);
            App.ReminderService.RemoveReminder(reminderId);
        }
    }
}
