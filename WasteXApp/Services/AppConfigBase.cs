/*
 * Holds a shared static instance and lock for configuration subclasses.
 */
namespace WasteXApp.Services
{
    public class AppConfigBase
    {
        protected static readonly object SyncLock = new object();

        protected static AppConfigBase Instance { get; set; }
    }
}
