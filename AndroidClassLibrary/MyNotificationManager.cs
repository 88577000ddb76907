/*
 * Schedules and cancels reminder alarms through Android's AlarmManager, each identified by an
 * integer alarm id. AddNotification first cancels any alarm with the same id. It then builds a
 * broadcast Intent aimed at an AlarmReceiver type found in the assembly that holds the main
 * launcher activity, and wraps it in a PendingIntent whose request code is the alarm id.
 * Cancelling rebuilds a PendingIntent for the same id. Intent matching ignores extras, so an
 * intent without the title or message still finds the scheduled alarm.
 */
using Android.App;
using Android.Content;
using AndroidClassLibrary.Helper;
using AndroidX.Core.App;
using System;
using System.Linq;
using System.Reflection;

namespace AndroidClassLibrary
{
    public class MyNotificationManager
    {
        #region Fields

        /// <summary>
        /// RemoveAllNotifications cancels ids 0 through this value inclusive, which is 367 ids, so
        /// alarms with ids outside that range stay scheduled.
        /// </summary>
        private const int MaxNotificationNum = 366;

        /// <summary>
        /// Keys under which GetAlarmIntent stores the reminder's data on the intent.
        /// </summary>
        public const string ReminderIdExtraName = "reminderId";
        public const string SoundExtraName = "sound";
        public const string TitleExtraName = "title";
        public const string MessageExtraName = "message";
        public const string VersionCodeExtraName = "minVersionCode";

        private AlarmManager _alarmManager;
        /// <summary>
        /// Static, so every instance shares it, and the assembly scan in GetAlarmIntent runs only
        /// until it first succeeds.
        /// </summary>
        private static Assembly _customerMainActivityAssembly;
        #endregion

        #region Properties

        public AlarmManager AlarmManager => _alarmManager ?? (_alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService));

        #endregion

        #region Methods

        public void AddNotification(DateTime dateTime, string title, string message, int alarmId, bool sound)
        {
            try
            {
                // Cancelling errors are swallowed, so scheduling still proceeds.
                RemoveNotification(alarmId);
            }
            catch (Exception)
            {
            }

            var intent = GetAlarmIntent(alarmId, title, message, sound);
            var pendingIntent = GetBroadcastIntent(alarmId, intent);
            try
            {
                // Tries five calls in turn: exact wake-up allowed while idle, exact wake-up, exact
                // without wake-up, inexact wake-up, and inexact. If all of them throw, no alarm is
                // set and no exception escapes.
                AlarmManagerCompat.SetExactAndAllowWhileIdle(AlarmManager, (int)AlarmType.RtcWakeup, dateTime.ToCalendarTimeInMillis(), pendingIntent);
            }
            catch (Exception)
            {
                try
                {
                    AlarmManagerCompat.SetExact(AlarmManager, (int)AlarmType.RtcWakeup, dateTime.ToCalendarTimeInMillis(), pendingIntent);
                }
                catch (Exception)
                {
                    try
                    {
                        AlarmManagerCompat.SetExact(AlarmManager, (int)AlarmType.Rtc, dateTime.ToCalendarTimeInMillis(), pendingIntent);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            AlarmManager.Set(AlarmType.RtcWakeup, dateTime.ToCalendarTimeInMillis(), pendingIntent);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                AlarmManager.Set(AlarmType.Rtc, dateTime.ToCalendarTimeInMillis(), pendingIntent);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        private static PendingIntent GetBroadcastIntent(int alarmId, Intent alarmIntent)
        {
            // Using the alarm id as request code gives each id its own PendingIntent, and
            // UpdateCurrent replaces the extras of an existing one. From API level 30 on, Mutable
            // is added; below that, no mutability flag is set.
            return PendingIntent.GetBroadcast(Application.Context, alarmId, alarmIntent, PendingIntentFlags.UpdateCurrent | ((int)Android.OS.Build.VERSION.SdkInt >= 30 ? PendingIntentFlags.Mutable : 0));
        }

        private static Intent GetAlarmIntent(int alarmId = 0, string title = null, string message = null, bool sound = true)
        {
            // Takes the assembly of the first loaded type whose ActivityAttribute has MainLauncher
            // true. First throws if no such type exists, and the cache then stays null, so the
            // next call scans again.
            _customerMainActivityAssembly ??= AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<ActivityAttribute>(true)?.MainLauncher ?? false).Assembly;

            var alarmReceiverType = _customerMainActivityAssembly.GetType("WasteXApp.Droid.AlarmReceiver");

            var myIntent = new Intent(Android.App.Application.Context, alarmReceiverType);
            myIntent.PutExtra(TitleExtraName, title);
            myIntent.PutExtra(MessageExtraName, message);
            myIntent.PutExtra(SoundExtraName, sound);
            myIntent.PutExtra(ReminderIdExtraName, alarmId);
            // Stores the installed package's version code with the alarm.
            myIntent.PutExtra(VersionCodeExtraName, Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionCode);

            return myIntent;
        }

        public void RemoveAllNotifications()
        {
            // An intent with default extras is enough to cancel, because PendingIntent matching
            // compares the target and request code, not the extras.
            var alarmIntent = GetAlarmIntent();

            for (var i = 0; i <= MaxNotificationNum; i++)
            {
                AlarmManager.Cancel(GetBroadcastIntent(i, alarmIntent));
            }
        }

        public void RemoveNotification(int alarmId)
        {
            var alarmIntent = GetAlarmIntent();
            AlarmManager.Cancel(GetBroadcastIntent(alarmId, alarmIntent));
        }

        public bool AreNotificationsEnabled()
        {
            // Reflects whether the user allows notifications for this app, regardless of which
            // alarms are scheduled.
            return NotificationManagerCompat.From(Application.Context).AreNotificationsEnabled();
        }
        #endregion

    }
}
