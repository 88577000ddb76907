/*
 * One event of a collection day: a waste type id and a detail text.
 */
namespace WasteXApp.Models
{
    public class Event
    {
        public int WasteTypeID { get; set; }
        public string Detail { get; set; }
    }
}
