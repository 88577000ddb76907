using WasteXApp.Helpers;

namespace WasteXApp.Models
{
    /// <summary>
    /// A building, box, container or acceptor that holds waste, by its ids.
    /// </summary>
    public class ContainingObject
    {
        public const Constants.ContainingObjectType BOX = Constants.ContainingObjectType.BOX;

        public string Id { get; set; }
        public string AcceptorId { get; set; }
        public string BuildingId { get; set; }
        public Constants.ContainingObjectType ContainingObjectType { get; set; }
    }
}
