/*
 * Keeps three app values in Application.Current.Properties behind an interface. Setters change
 * only the in-memory dictionary, so Commit must run to persist them, and a missing or wrongly
 * typed entry reads as the default.
 */
using Xamarin.Forms;

namespace WasteXApp.Services
{
    public interface IAppLocalStorage
    {
        int CurrentAppVersionCode { get; set; }
        bool LastAppUpdateFailed { get; set; }
        bool UpgradeLegacyRemindersFailed { get; set; }
        void Commit();
        void Clear();
    }

    /// <summary>
    /// The app's own values in Application.Current.Properties; Clear wipes every stored setting.
    /// </summary>
    public class AppLocalStorage : IAppLocalStorage
    {
        public int CurrentAppVersionCode
        {
            get => Get("CurrentAppVersionCode", 0);
            set => Application.Current.Properties["CurrentAppVersionCode"] = value;
        }

        public bool LastAppUpdateFailed
        {
            get => Get("LastAppUpdateFailed", false);
            set => Application.Current.Properties["LastAppUpdateFailed"] = value;
        }

        public bool UpgradeLegacyRemindersFailed
        {
            get => Get("UpgradeLegacyRemindersFailed", false);
            set => Application.Current.Properties["UpgradeLegacyRemindersFailed"] = value;
        }

        public void Commit()
        {
            // Blocks until the save finishes, so the values are persisted when Commit returns.
            Application.Current.SavePropertiesAsync().Wait();
        }

        public void Clear()
        {
            Application.Current.Properties.Clear();
        }

        /// <summary>
        /// Falls back to defaultValue both when the key is absent and when the stored object is not
        /// a T, e.g. an int stored under LastAppUpdateFailed reads as false.
        /// </summary>
        static T Get<T>(string key, T defaultValue)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) && value is T t ? t : defaultValue;
        }
    }
}
