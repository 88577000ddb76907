using System;

namespace WasteXApp.Models
{
    /// <summary>
    /// A reminder for one collection day; Id stays in 0..366 so it fits the platform's alarm slots.
    /// </summary>
    public class Reminder
    {
        public int Id { get; set; }
        public DateTime ReminderDateTime { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }
}
