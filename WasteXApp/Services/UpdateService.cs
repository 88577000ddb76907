/*
 * Remaps IDs stored in application properties to the new IDs that the web repositories return.
 * UpdateAll first updates the address ID. It updates the waste types only if that key exists, and
 * only if the address step returned true. Each method saves the properties after a change, and
 * returns false when nothing was found or changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using WasteXApp.Models;
using System.Net.Http;
using Newtonsoft.Json;
using System.Linq;

namespace WasteXApp.Services
{
    public static class UpdateService
    {
        public static async Task<bool> UpdateAll()
        {
            return await UpdateAddressNodeID() && (!Application.Current.Properties.ContainsKey("SelectedWasteTypes") || await UpdateWasteTypesIDs());
        }

        public static async Task<bool> UpdateAddressNodeID()
        {
            if (!Application.Current.Properties.ContainsKey("AddressId"))
                return false;


            // The cast assumes the stored value is a boxed int.
            int addressId = (int)Application.Current.Properties["AddressId"];
            int? newId = await App.UnitOfWork.AddressNodesWebRepo.GetNewIDAsync(addressId);

            // A new ID of 0 removes the stored address, and this still counts as success.
            if (newId == 0)
            {
                Application.Current.Properties.Remove("AddressId");
                await Application.Current.SavePropertiesAsync();
                return true;
            }

            // A null or unchanged ID returns false, so UpdateAll does not go on to the waste
            // types.
            if (newId != null && newId != addressId)
            {
                Application.Current.Properties["AddressId"] = newId;
                await Application.Current.SavePropertiesAsync();
                return true;
            }

            return false;
        }

        public static async Task<bool> UpdateWasteTypesIDs()
        {
            if (!Application.Current.Properties.ContainsKey("SelectedWasteTypes"))
                return false;

            // The stored value is a comma-separated list, so "3,,7" yields "3" and "7".
            var wasteTypesIDs = ((string)Application.Current.Properties["SelectedWasteTypes"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            var wasteTypeWebRepo = App.UnitOfWork.WasteTypesRepo.WasteTypesWebRepo;

            List<int> newValues = new List<int>();
            foreach (var value in wasteTypesIDs)
            {
                // Throws on an entry that is not numeric.
                int wasteTypeId = int.Parse(value);
                int? newWasteTypeId = await wasteTypeWebRepo.GetNewIDAsync(wasteTypeId);

                // A single null or unchanged ID aborts the whole update before anything is saved.
                if (newWasteTypeId == null || newWasteTypeId == wasteTypeId)
                   return false;

                // An ID mapped to 0 is dropped, so "3,7" mapped to 12 and 0 becomes "12".
                if (newWasteTypeId != 0)
                    newValues.Add(newWasteTypeId.Value);
            }

            // If every ID mapped to 0, the key is removed.
            if (newValues.Any())
                Application.Current.Properties["SelectedWasteTypes"] = string.Join(",", newValues);
            else
                Application.Current.Properties.Remove("SelectedWasteTypes");

            await Application.Current.SavePropertiesAsync();
            return true;
        }
    }
}
