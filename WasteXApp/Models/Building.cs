/*
 * A building, identified only by its string id.
 */
namespace WasteXApp.Models
{
    public class Building
    {
        public string Id { get; set; }
    }
}
