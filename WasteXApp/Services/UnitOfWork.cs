namespace WasteXApp.Services
{
    public class UnitOfWork
    {
        AddressNodesWebRepository _addressNodesWebRepo;
        WasteTypesRepository _wasteTypesRepo;

        public AddressNodesWebRepository AddressNodesWebRepo => _addressNodesWebRepo ?? (_addressNodesWebRepo = new AddressNodesWebRepository());

        /// <summary>
        /// Replaced after an app update, so the waste types are loaded again.
        /// </summary>
        public WasteTypesRepository WasteTypesRepo
        {
            get => _wasteTypesRepo ?? (_wasteTypesRepo = new WasteTypesRepository());
            set => _wasteTypesRepo = value;
        }
    }
}
