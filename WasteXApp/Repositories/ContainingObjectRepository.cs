/*
 * Base for repositories that look up containing objects by acceptors, by building or by id, each
 * with a simulation flag. Subclasses supply those lookups, while GetContainingObjectList returns
 * the single fixed in-memory entry held here.
 */
using System.Collections.Generic;
using WasteXApp.Models;

namespace WasteXApp.Repositories
{
    public abstract class ContainingObjectRepository
    {
        readonly List<ContainingObject> _containingObjects = new List<ContainingObject>
        {
            new ContainingObject { Id = "09882", AcceptorId = "01815", BuildingId = "76648", ContainingObjectType = ContainingObject.BOX }
        };

        public abstract IEnumerable<ContainingObject> GetContainingObjectListByAcceptors(IEnumerable<Acceptor> acceptors, bool isSimulation);

        public abstract IEnumerable<ContainingObject> GetContainingObjectListByBuilding(Building building, bool isSimulation);

        public abstract ContainingObject GetContainingObject(string containingObjectId, bool isSimulation);

        /// <summary>
        /// Returns the field itself, not a copy.
        /// </summary>
        public IEnumerable<ContainingObject> GetContainingObjectList()
        {
            return _containingObjects;
        }
    }
}
