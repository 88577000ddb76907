/*
 * Platform notification scheduling keyed by reminder id; ReminderService passes its stored ids so
 * the platform can cancel alarms set earlier.
 */
using System.Threading.Tasks;
using WasteXApp.Models;

namespace WasteXApp.Services
{
    /// <summary>
    /// The platform's reminder scheduling.
    /// </summary>
    public interface IReminderService
    {
        void AddNotification(Reminder reminder, bool sound);
        void RemoveNotification(int reminderId);
        void RemoveNotifications(int[] reminderIds);
        void RemoveAllNotifications(int[] reminderIds);
        bool HasPermissions();
        Task<bool> RequestReminderPermissions();
    }
}
