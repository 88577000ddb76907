using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WasteXApp.Helper;
using WasteXApp.Models;

namespace WasteXApp.Services
{
    /// <summary>
    /// The address directory of the web API; node 0 is the root.
    /// </summary>
    public class AddressNodesWebRepository
    {
        readonly WebApiClient _webApi = new WebApiClient();

        static Uri GetUri(string relative) => new Uri(AppSettings.GetWasteAppApiBaseUri("2.0"), relative);

        /// <summary>
        /// A page of the node's children whose names contain the keyword (any, when it is empty).
        /// </summary>
        public Task<List<AddressNode>> GetChildrenAsync(int parentId, string keyword, int skip, int take)
        {
            return _webApi.GetItem<List<AddressNode>>(GetUri($"AddressDirectory/{parentId}/Children?keyword={Uri.EscapeDataString(keyword ?? "")}&skip={skip}&take={take}"));
        }

        /// <summary>
        /// The node's id for the new year: null for an unknown node, 0 for one that is gone.
        /// </summary>
        public Task<int?> GetNewIDAsync(int id)
        {
            return _webApi.GetItem<int?>(GetUri($"AddressDirectory/{id}/NewID"));
        }

        public Task<TourSchedule> GetTourScheduleAsync(int id, int iconSize)
        {
            return _webApi.GetItem<TourSchedule>(GetUri($"AddressDirectory/{id}/TourSchedule?iconSize={iconSize}"));
        }
    }
}
