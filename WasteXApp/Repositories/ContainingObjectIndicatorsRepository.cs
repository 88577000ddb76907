/*
 * Base for storing indicators per containing object. Subclasses supply listing, lookup, adding or
 * updating, and removal. This class filters for entries not yet published and can hand subclasses
 * one in-memory list that starts with a single sample entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WasteXApp.Models;

namespace WasteXApp.Repositories
{
    public abstract class ContainingObjectIndicatorsRepository
    {
        readonly List<ContainingObjectIndicators> _collectionSample = new List<ContainingObjectIndicators>
        {
            new ContainingObjectIndicators { ContainingObjectId = "09882", UpdatedAt = DateTime.Now, IsPublished = false }
        };

        public abstract IEnumerable<ContainingObjectIndicators> GetContainingObjectIndicatorsList();

        public abstract ContainingObjectIndicators GetContainingObjectIndicators(string containingObjectId);

        public abstract void AddOrUpdate(ContainingObjectIndicators containingObjectIndicators);

        public abstract void Remove(ContainingObjectIndicators containingObjectIndicators);

        public IEnumerable<ContainingObjectIndicators> GetContainingObjectIndicatorsListByNonPublished()
        {
            // The filter is deferred, so the subclass's list is read when the result is
            // enumerated, not when this method returns.
            return GetContainingObjectIndicatorsList().Where(indicators => !indicators.IsPublished);
        }

        /// <summary>
        /// The one list of this repository, so changes made through it stay.
        /// </summary>
        protected List<ContainingObjectIndicators> GetCollectionSample()
        {
            // Returns the field itself, not a copy, so a subclass's additions and removals last
            // for this instance.
            return _collectionSample;
        }
    }
}
