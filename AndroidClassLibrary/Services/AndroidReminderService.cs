/*
 * Schedules and cancels reminder notifications through a notification manager, and requests
 * Android's notification permission. Initialize creates the permission-request wrapper once, so it
 * must run before RequestReminderPermissions whenever permission is missing. The wrapper's result
 * comes back as a Java object and is unboxed to bool.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using AndroidClassLibrary.Helper;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using WasteXApp.Models;
using WasteXApp.Services;
using AndroidX.Activity.Result.Contract;

namespace AndroidClassLibrary.Services
{
    public class AndroidReminderService : IReminderService
    {
        private const string AndroidPermissionPostNotifications = "android.permission.POST_NOTIFICATIONS";

        private MyNotificationManager _notificationManager = null;

        private ActivityResult<Java.Lang.Object> _requestPermissionActivityResult;

        public AndroidReminderService()
        {
            _notificationManager = new MyNotificationManager();
        }

        public void Initialize()
        {
            if (_requestPermissionActivityResult == null)
            {
                // Created here rather than in the constructor, so registration happens only when
                // the caller chooses, with the main activity available.
                _requestPermissionActivityResult = new ActivityResult<Java.Lang.Object>(new ActivityResultContracts.RequestPermission());
            }
        }

        public void AddNotification(Reminder reminder, bool sound)
        {
            _notificationManager.AddNotification(reminder.ReminderDateTime, reminder.Title, reminder.Body, reminder.Id, sound);
        }

        public void RemoveNotification(int reminderId)
        {
            _notificationManager.RemoveNotification(reminderId);
        }

        public void RemoveNotifications(int[] reminderIds)
        {
            if (reminderIds == null)
            {
                return;
            }

            foreach (var reminderId in reminderIds)
            {
                _notificationManager.RemoveNotification(reminderId);
            }
        }

        public void RemoveAllNotifications(int[] reminderIds)
        {
            RemoveNotifications(reminderIds);
            // Cancels each listed id first, then runs the manager's own clear-all.
            _notificationManager.RemoveAllNotifications();
        }

        public bool HasPermissions()
        {
            // Either enabled notifications or a granted runtime permission is enough for
            // permission to count as held.
            return NotificationManagerCompat.From(Application.Context).AreNotificationsEnabled() ||
                ContextCompat.CheckSelfPermission(Application.Context, AndroidPermissionPostNotifications) == Permission.Granted;
        }

        public async Task<bool> RequestReminderPermissions()
        {
            if (HasPermissions())
            {
                return true;
            }

            var result = await _requestPermissionActivityResult.Launch(AndroidPermissionPostNotifications);
            // A null result, such as a cancelled request, counts as denied.
            return result != null && (bool)result;
        }
    }
}
