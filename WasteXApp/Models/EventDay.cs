using System;
using System.Collections.ObjectModel;

namespace WasteXApp.Models
{
    /// <summary>
    /// One collection day. The special row that carries the collection notes has no date
    /// (DateTime.MinValue).
    /// </summary>
    public class EventDay
    {
        public DateTime Date { get; set; }
        public ObservableCollection<Event> Events { get; set; } = new ObservableCollection<Event>();
        public bool IsSpecial => Date == DateTime.MinValue;
    }
}
