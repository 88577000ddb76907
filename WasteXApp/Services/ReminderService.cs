/*
 * Turns upcoming collection days into reminders, schedules each through the platform
 * IReminderService and stores them, with the sound flag, as JSON under one property key. Load,
 * Save and DiscardAllSavedReminders are the only code here that touches that key, so removing and
 * restoring work from the stored ids, and each write waits for the properties to be saved before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WasteXApp.Helper;
using WasteXApp.Models;
using Xamarin.Forms;

namespace WasteXApp.Services
{
    /// <summary>
    /// Builds the reminders for the coming collection days, hands them to the platform and keeps
    /// them in the properties, so that they can be set again after a boot or an update.
    /// </summary>
    public class ReminderService
    {
        const string RemindersKey = "Reminders";
        /// <summary>
        /// Once this many reminders exist, later days are skipped rather than replacing earlier
        /// ones.
        /// </summary>
        const int MaxReminderCount = 367;

        IReminderService Platform => DependencyService.Get<IReminderService>();

        public void AddAllReminders(IEnumerable<EventDay> eventDays)
        {
            var properties = Application.Current.Properties;
            // Defaults: one day before at 17:00, no sound. The stored values must be a boxed
            // double, long ticks and bool, or the unboxing casts throw.
            var dayOffset = properties.TryGetValue("ReminderDayOffset", out var offset) ? (double)offset : 1;
            var time = properties.TryGetValue("ReminderTimeTicks", out var ticks) ? TimeSpan.FromTicks((long)ticks) : new TimeSpan(17, 0, 0);
            var sound = properties.TryGetValue("SoundIsActive", out var soundIsActive) && (bool)soundIsActive;
            var selected = UserSettings.SelectedWasteTypeIDs;
            // Blocking here is safe: the names are loaded off the UI thread.
            var wasteTypes = Task.Run(async () => await App.UnitOfWork.WasteTypesRepo.WasteTypes).Result;

            var reminders = new List<Reminder>();
            foreach (var eventDay in eventDays.Where(d => !d.IsSpecial))
            {
                var wasteTypeIds = eventDay.Events.Select(e => e.WasteTypeID).Where(id => selected == null || selected.Contains(id)).Distinct().ToList();
                // E.g. a Tuesday collection with offset 1 and time 17:00 gives a reminder on
                // Monday at 17:00.
                var reminderDateTime = eventDay.Date.Date.AddDays(-dayOffset).Add(time);
                // Skips days with no selected waste type, reminder times already past and any day
                // beyond the cap; special days never get here.
                if (!wasteTypeIds.Any() || reminderDateTime <= DateTime.Now || reminders.Count == MaxReminderCount)
                    continue;

                // Ids are list positions 0, 1, 2 …, so every run starts again from 0. The title
                // depends on the offset (same day, next day or n days), and an id missing from the
                // loaded waste types gets a fallback name in the body.
                reminders.Add(new Reminder
                {
                    Id = reminders.Count,
                    ReminderDateTime = reminderDateTime,
                    Title = dayOffset == 0 ? "Heute ist Abfuhrtag" : dayOffset == 1 ? "Morgen ist Abfuhrtag" : $"Abfuhr in {dayOffset} Tagen",
                    Body = string.Join(", ", wasteTypeIds.Select(id => wasteTypes.Find(w => w.WasteTypeID == id)?.Name ?? "Unbekannte Abfallart"))
                });
            }

            foreach (var reminder in reminders)
            {
                Platform.AddNotification(reminder, sound);
            }
            Save(reminders, sound);
        }

        public void RemoveAllReminders()
        {
            // Cancels by the ids in the stored list, then drops the list; with nothing stored, the
            // platform gets an empty array.
            Platform.RemoveAllNotifications(Load().Reminders.Select(r => r.Id).ToArray());
            DiscardAllSavedReminders();
        }

        /// <summary>
        /// Sets the saved, still coming reminders again; forceUpdate first cancels the alarms that
        /// may still be set (after a boot or an update there are none).
        /// </summary>
        public void RestoreAllReminders(bool forceUpdate)
        {
            var saved = Load();
            if (forceUpdate)
                Platform.RemoveNotifications(saved.Reminders.Select(r => r.Id).ToArray());

            // Past reminders are dropped, and the list is rewritten only when at least one was
            // dropped.
            var coming = saved.Reminders.Where(r => r.ReminderDateTime > DateTime.Now).ToList();
            foreach (var reminder in coming)
            {
                Platform.AddNotification(reminder, saved.Sound);
            }
            if (coming.Count != saved.Reminders.Count)
                Save(coming, saved.Sound);
        }

        public void DiscardAllSavedReminders()
        {
            Application.Current.Properties.Remove(RemindersKey);
            Application.Current.SavePropertiesAsync().Wait();
        }

        public void RemoveReminder(int id)
        {
            Platform.RemoveNotification(id);
            var saved = Load();
            // Keeps the stored sound flag, so only the list changes.
            Save(saved.Reminders.Where(r => r.Id != id).ToList(), saved.Sound);
        }

        public bool HasPermissions()
        {
            return Platform.HasPermissions();
        }

        public Task<bool> RequestPermissions()
        {
            return Platform.RequestReminderPermissions();
        }

        SavedReminders Load()
        {
            // With no stored entry, the result is an empty list with sound off; a stored value
            // must be the JSON string written by Save.
            return Application.Current.Properties.TryGetValue(RemindersKey, out var json)
                ? JsonConvert.DeserializeObject<SavedReminders>((string)json)
                : new SavedReminders();
        }

        void Save(List<Reminder> reminders, bool sound)
        {
            Application.Current.Properties[RemindersKey] = JsonConvert.SerializeObject(new SavedReminders { Reminders = reminders, Sound = sound });
            Application.Current.SavePropertiesAsync().Wait();
        }

        class SavedReminders
        {
            public List<Reminder> Reminders { get; set; } = new List<Reminder>();
            public bool Sound { get; set; }
        }
    }
}
