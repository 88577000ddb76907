/*
 * Holds only the string id that identifies an acceptor.
 */
namespace WasteXApp.Models
{
    public class Acceptor
    {
        public string Id { get; set; }
    }
}
