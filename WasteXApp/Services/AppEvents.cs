/*
 * Holds four app-wide events, each with a raiser. A raiser does nothing when nobody is subscribed,
 * and handlers run synchronously on the caller's thread with this object as sender.
 */
using System;

namespace WasteXApp.Services
{
    public class AppEvents
    {
        public event EventHandler AppResume;
        public event EventHandler AddressChanged;
        public event EventHandler UpdateOccurred;
        public event EventHandler PermissionsChanged;

        public void OnAppResume() => AppResume?.Invoke(this, EventArgs.Empty);
        public void OnAddressChanged() => AddressChanged?.Invoke(this, EventArgs.Empty);
        public void OnUpdateOccurred() => UpdateOccurred?.Invoke(this, EventArgs.Empty);
        public void OnPermissionsChanged() => PermissionsChanged?.Invoke(this, EventArgs.Empty);
    }
}
