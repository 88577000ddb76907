/*
 * Reports the installed app's version name and version code. Both are read again from the package
 * manager on every access, using the app's own package name and no extra flags.
 */
using Android.App;
using Android.Content.PM;
using WasteXApp.Services;

namespace AndroidClassLibrary.Services
{
    public class AndroidAppInformation : IAppInformation
    {
        public string Version
        {
            get
            {
                return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, default(PackageInfoFlags)).VersionName;
            }
        }

        public int VersionCode
        {
            get
            {
                return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, default(PackageInfoFlags)).VersionCode;
            }
        }
    }
}
