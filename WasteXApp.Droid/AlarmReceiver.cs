/*
 * Turns a broadcast carrying reminder extras into a posted notification. OnReceive hands the
 * intent to CreateNotification. That method reads the title, message, sound flag, reminder id and
 * a version code from extras stored under MyNotificationManager's names. It builds a notification
 * that opens MainActivity on tap and sends the reminder id to DismissReminderReceiver when the
 * notification is swiped away. On Android 8 and later the channel is created before the builder is
 * tied to it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidClassLibrary;
using AndroidX.Core.App;
using Xamarin.Forms;

namespace WasteXApp.Droid
{
    [BroadcastReceiver(
        Enabled = true,
        Exported = false,
        Name = "com.dralaren.muellman.WasteXApp.Droid.AlarmReceiver")]
    public class AlarmReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Both channel helpers use this id, so the notification lands in the channel that was just
        /// created.
        /// </summary>
        private const string NotificationChannelId = "DefaultNotificationChannel";
        /// <summary>
        /// DismissReminderReceiver reads the id under this same key, which is written into the
        /// dismiss intent below.
        /// </summary>
        public const string ReminderIdExtraName = MyNotificationManager.ReminderIdExtraName;

        public override void OnReceive(Context context, Intent intent)
        {
            Android.Util.Log.Info("WasteXApp", "AlarmReceiver");

            CreateNotification(context, intent);
        }

        private static void CreateNotification(Context context, Intent intent)
        {
            string message = intent.GetStringExtra(MyNotificationManager.MessageExtraName);
            string title = intent.GetStringExtra(MyNotificationManager.TitleExtraName);
            var sound = intent.GetBooleanExtra(MyNotificationManager.SoundExtraName, false);
            // A missing id reads as 0, and that value also becomes the dismiss PendingIntent's
            // request code.
            var reminderId = intent.GetIntExtra(ReminderIdExtraName, 0);

            var minVersionCode = intent.GetIntExtra(MyNotificationManager.VersionCodeExtraName, 0);
            // Intents without the version extra read as 0 and fall below this threshold, so they
            // post nothing and the method returns quietly.
            if (minVersionCode >= 2000300)
            {
                var notificationIntent = new Intent(context, typeof(MainActivity));
                // Request code 0 is shared by every reminder, so each tap intent resolves to the
                // same PendingIntent. Android 12 (S) requires a mutability flag, so Immutable is
                // added from there on.
                var contentIntent = PendingIntent.GetActivity(context, 0, notificationIntent, PendingIntentFlags.UpdateCurrent | (Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable : PendingIntentFlags.None));

                var dismissIntent = new Intent(context, typeof(DismissReminderReceiver));
                dismissIntent.PutExtra(ReminderIdExtraName, reminderId);
                // The request code is the reminder id, so each reminder has its own dismiss
                // PendingIntent; UpdateCurrent replaces the extras of one made before.
                var deleteIntent = PendingIntent.GetBroadcast(context, reminderId, dismissIntent, PendingIntentFlags.UpdateCurrent | (Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable : PendingIntentFlags.None));

                var manager = NotificationManagerCompat.From(context);
                var builder = new Notification.Builder(context)
                    .SetContentIntent(contentIntent)
                    .SetDeleteIntent(deleteIntent)
                    .SetSmallIcon(Resource.Drawable.icon) // this is the icon displayed in the notification drawer
                    .SetContentTitle(title) // this is the title shown
                    .SetContentText(message) // the detail text
                    .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis());

                // Lights are always requested, and sound is added only when the extra was true, so
                // a missing extra means silent.
                var defaults = NotificationDefaults.Lights;
                if (sound)
                    defaults |= NotificationDefaults.Sound;
                builder.SetDefaults(defaults);

                // The channel must exist before Build, so it is created first.
                CreateNotificationChannelIfNeeded();
                SetNotificationChannelIfNeeded(builder);

                var notification = builder.Build();
                // Posting under the fixed id 0 replaces any notification this receiver posted
                // earlier, so only one reminder notification shows at a time.
                manager.Notify(0, notification);
            }
        }

        private static void SetNotificationChannelIfNeeded(Notification.Builder builder)
        {
            // In Android O (26) you have to create a notification channel. All notifications are categorised within a channel 
            // and you can allow or block specific channels.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            builder.SetChannelId(NotificationChannelId);
        }

        private static void CreateNotificationChannelIfNeeded()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;


            var channel = new NotificationChannel(NotificationChannelId, "Erinnerungen", NotificationImportance.Default)
            {
#pragma warning disable CA1416
                // how to behave on the lock screen
                LockscreenVisibility = NotificationVisibility.Public
#pragma warning restore CA1416
            };

            channel.EnableLights(true);
            channel.EnableVibration(true);

            var notificationManager =
#pragma warning disable CA1416
                (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);
#pragma warning restore CA1416
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
