/*
 * Sample containing-object repository that filters the list from GetContainingObjectList in
 * memory. It filters by acceptor ids, by building id, or by its own id. None of the three
 * overrides reads isSimulation.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using WasteXApp.Models;

namespace WasteXApp.Repositories.Sample {
	/// <summary>
	/// Sample container repository to simulate access to data by accessing a single sample.
	/// </summary>
	public class ContainingObjectSampleRepository : ContainingObjectRepository {

		public override IEnumerable<ContainingObject> GetContainingObjectListByAcceptors(IEnumerable<Acceptor> acceptors, bool isSimulation) {
			// The acceptor ids are projected again for each containing object. An empty acceptor
			// list matches nothing.
			return GetContainingObjectList()
						.Where(containingObject => acceptors.Select(acceptor => acceptor.Id).Contains(containingObject.AcceptorId));
		}

		public override IEnumerable<ContainingObject> GetContainingObjectListByBuilding(Building building, bool isSimulation) {
			// Calls Equals on building.Id, so building and its Id must not be null. For example,
			// Id "76648" keeps objects whose BuildingId is "76648".
			return GetContainingObjectList().Where(containingObject => building.Id.Equals(containingObject.BuildingId));
		}

		public override ContainingObject GetContainingObject(string containingObjectId, bool isSimulation) {
			return GetContainingObjectList()
						.Where(foundContainingObject => foundContainingObject.Id.Equals(containingObjectId))
						.FirstOrDefault();
		}
	}
}
