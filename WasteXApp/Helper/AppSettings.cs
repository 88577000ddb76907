using System;
using Xamarin.Forms;

namespace WasteXApp.Helper
{
    public static class AppSettings
    {
        public static string GetString(string key)
        {
            return DependencyService.Get<IResourcesHelper>().GetString(key);
        }

        public static Uri WebApiBaseUri => new Uri(GetString("WebApiBaseUri"));

        /// <summary>
        /// The base address of one version of the web API, e.g. "2.0" gives {WebApiBaseUri}v2.0/.
        /// </summary>
        public static Uri GetWasteAppApiBaseUri(string version)
        {
            return new Uri(WebApiBaseUri, $"v{version}/");
        }
    }
}
