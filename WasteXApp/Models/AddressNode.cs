namespace WasteXApp.Models
{
    /// <summary>
    /// A node of the address directory: a town, a street or a house number. IsLast marks a leaf.
    /// </summary>
    public class AddressNode
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsLast { get; set; }
    }
}
