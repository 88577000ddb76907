using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using WasteXApp.Models;

namespace WasteXApp.Helper
{
    public static class UserSettings
    {
        /// <summary>
        /// A new node from the stored "AddressId" and "AddressName" on each read; Id is 0 when no
        /// address is stored.
        /// </summary>
        public static AddressNode SelectedAddress
        {
            get
            {
                var properties = Application.Current.Properties;
                return new AddressNode
                {
                    Id = properties.TryGetValue("AddressId", out var id) ? (int)id : 0,
                    Name = properties.TryGetValue("AddressName", out var name) ? (string)name : null
                };
            }
        }

        /// <summary>
        /// The stored "SelectedWasteTypes"; null when none are stored, which means all.
        /// </summary>
        public static List<int> SelectedWasteTypeIDs =>
            Application.Current.Properties.TryGetValue("SelectedWasteTypes", out var ids)
                ? ((string)ids).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList()
                : null;
    }
}
