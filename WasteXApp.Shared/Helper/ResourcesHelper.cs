/*
 * Resolves localized strings and embedded images for shared code through the IResourcesHelper
 * service.
 */
using System.Text;

using System.Resources;
using Xamarin.Forms;

namespace WasteXApp.Shared.Helper
{
    public class ResourcesHelper : WasteXApp.Helper.IResourcesHelper
    {
        public static void Init()
        {
        }

        public string GetString(string setting)
        {
            // Looks up the key in Resources.Culture; an unknown key yields null.
            return Properties.Resources.ResourceManager.GetString(setting, Properties.Resources.Culture);
        }

        public ImageSource GetImageSource(string name)
        {
            // Prefixes the name, so "logo.png" resolves the embedded resource "Images.logo.png".
            return ImageSource.FromResource("Images." + name);
        }
    }
}
