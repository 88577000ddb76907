using Xamarin.Forms;

namespace WasteXApp.Helper
{
    /// <summary>
    /// The customer's strings and images; the customer project registers the implementation.
    /// </summary>
    public interface IResourcesHelper
    {
        string GetString(string setting);
        ImageSource GetImageSource(string name);
    }
}
