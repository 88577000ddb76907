using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WasteXApp.Services
{
    /// <summary>
    /// GET requests to the web API over the app's shared HttpClient; a status other than success
    /// throws HttpRequestException.
    /// </summary>
    public class WebApiClient
    {
        public async Task<T> GetItem<T>(Uri uri)
        {
            return JsonConvert.DeserializeObject<T>(await GetString(uri));
        }

        public Task<string> GetString(Uri uri)
        {
            return App.Instance.HttpClient.GetStringAsync(uri);
        }
    }
}
