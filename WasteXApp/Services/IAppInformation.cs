/*
 * The app's display version and its numeric version code.
 */
namespace WasteXApp.Services
{
    public interface IAppInformation
    {
        string Version { get; }
        int VersionCode { get; }
    }
}
