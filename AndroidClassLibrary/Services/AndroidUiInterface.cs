/*
 * Reports a fixed light theme on Android. Subscribers to its change event are notified through
 * OnCurrentThemeModeChanged.
 */
using System;
using WasteXApp.Services;

namespace AndroidClassLibrary.Services
{
    public class AndroidUiInterface : IUiInterface
    {
        public ThemeMode CurrentThemeMode => ThemeMode.Light;

        public event EventHandler CurrentThemeModeChanged;
        internal virtual void OnCurrentThemeModeChanged()
        {
            CurrentThemeModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
