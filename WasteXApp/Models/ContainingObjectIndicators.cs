using System;

namespace WasteXApp.Models
{
    /// <summary>
    /// The indicators recorded for one containing object; IsPublished tells whether they have
    /// been sent on.
    /// </summary>
    public class ContainingObjectIndicators
    {
        public string ContainingObjectId { get; set; }
        public DateTime UpdatedAt { get; set; }
        public bool IsPublished { get; set; }
    }
}
