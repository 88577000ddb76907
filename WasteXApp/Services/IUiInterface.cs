/*
 * Exposes the current light or dark theme and raises an event when it changes.
 */
using System;

namespace WasteXApp.Services
{
    public enum ThemeMode
    {
        Light,
        Dark
    }

    public interface IUiInterface
    {
        ThemeMode CurrentThemeMode { get; }
        event EventHandler CurrentThemeModeChanged;
    }
}
