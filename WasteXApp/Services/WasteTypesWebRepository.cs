using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WasteXApp.Helper;
using WasteXApp.Models;

namespace WasteXApp.Services
{
    public class WasteTypesWebRepository
    {
        readonly WebApiClient _webApi = new WebApiClient();

        static Uri GetUri(string relative) => new Uri(AppSettings.GetWasteAppApiBaseUri("2.0"), relative);

        /// <summary>
        /// Every waste type with its icon (a base64 PNG of iconSize pixels).
        /// </summary>
        public Task<List<WasteTypeWithIcon>> GetWasteTypesAsync(int iconSize)
        {
            return _webApi.GetItem<List<WasteTypeWithIcon>>(GetUri($"WasteTypes?iconSize={iconSize}"));
        }

        /// <summary>
        /// The waste type's id for the new year: null for an unknown type, 0 for one that is gone.
        /// </summary>
        public Task<int?> GetNewIDAsync(int id)
        {
            return _webApi.GetItem<int?>(GetUri($"WasteTypes/{id}/NewID"));
        }

        public class WasteTypeWithIcon : WasteType
        {
            public string Icon { get; set; }
        }
    }
}
