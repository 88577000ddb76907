/*
 * An exported receiver for boot-completed and quick-boot power-on broadcasts.
 * RestoreRemindersReceiverBase does all the work, re-scheduling saved reminders, since Android
 * clears alarms on reboot.
 */
using Android.App;
using Android.Content;

namespace WasteXApp.Droid
{
    [BroadcastReceiver(
        Enabled = true,
        Exported = true,
        Name = "com.dralaren.muellman.WasteXApp.Droid.BootReceiver")]
    [IntentFilter(new[] {
        Intent.ActionBootCompleted,
        "android.intent.action.QUICKBOOT_POWERON",
        "com.htc.intent.action.QUICKBOOT_POWERON"
    },
        Categories = new[] { Intent.CategoryDefault })]
    public class BootReceiver : RestoreRemindersReceiverBase
    {
        public BootReceiver() : base()
        {
        }
    }
}
