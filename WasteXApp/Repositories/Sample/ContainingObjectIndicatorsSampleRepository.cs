/*
 * Serves containing-object indicators from an in-memory sample collection instead of real storage.
 * Every read and write starts from GetCollectionSample, and entries are matched by exact
 * ContainingObjectId. An update swaps the old entry for the new one and stamps it with the current
 * time. Removing an entry also goes through the id lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WasteXApp.Models;

namespace WasteXApp.Repositories.Sample {

	/// <summary>
	/// This class simulates access to data by providing access to one sample.
	/// </summary>
	public class ContainingObjectIndicatorsSampleRepository : ContainingObjectIndicatorsRepository
	{
		public override IEnumerable<ContainingObjectIndicators> GetContainingObjectIndicatorsList()
		{
			return GetCollectionSample();
		}

		public override ContainingObjectIndicators GetContainingObjectIndicators(string containingObjectId)
		{
			return GetCollectionSample()
						.Where(foundContainingObject => foundContainingObject.ContainingObjectId.Equals(containingObjectId))
						.FirstOrDefault();
		}

		public override void AddOrUpdate(ContainingObjectIndicators containingObjectIndicators)
		{
			List<ContainingObjectIndicators> sampleCollection 
				= GetCollectionSample();
			// A missing id makes the lookup return null, and List.Remove(null) just returns false,
			// so a new entry is simply added. This removes at most one entry per call.
			sampleCollection.Remove(GetContainingObjectIndicators(containingObjectIndicators.ContainingObjectId));
			// The time is set on the caller's object itself, before that object is stored.
			containingObjectIndicators.UpdatedAt = DateTime.Now;
			sampleCollection.Add(containingObjectIndicators);
		}

		public override void Remove(ContainingObjectIndicators containingObjectIndicators)
		{
			GetCollectionSample().Remove(GetContainingObjectIndicators(containingObjectIndicators.ContainingObjectId));
		}
	}
}
