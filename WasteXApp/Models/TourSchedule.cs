using System.Collections.Generic;

namespace WasteXApp.Models
{
    /// <summary>
    /// An address's collection days of this and the next year, with the collection notes.
    /// </summary>
    public class TourSchedule
    {
        public int AddressDirectoryNodeId { get; set; }
        public bool IsNewYearAvailable { get; set; }
        public List<EventDay> EventDays { get; set; }
        public List<Event> Notes { get; set; }
    }
}
