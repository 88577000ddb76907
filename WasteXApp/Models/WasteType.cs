/*
 * Links a numeric waste type id, as used by events, to its display name.
 */
namespace WasteXApp.Models
{
    public class WasteType
    {
        public int WasteTypeID { get; set; }
        public string Name { get; set; }
    }
}
