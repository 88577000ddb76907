/*
 * Provides Android-specific configuration on top of AppConfigBase. It exposes the shared instance
 * as this type, registers Android implementations of the app's service interfaces with
 * Xamarin.Forms DependencyService, and supplies the main activity through a stored getter
 * delegate. Only derived code can set that delegate; until it does, MainActivity yields null.
 */
using System;
using global::WasteXApp.Services;
using Xamarin.Forms;
using AndroidActivity = global::Android.App.Activity;
using AndroidClassLibrary.Services;

namespace AndroidClassLibrary
{
    public class AndroidAppConfig : AppConfigBase
    {
        /// <summary>
        /// Holds a getter rather than an activity, so each read of MainActivity invokes it again
        /// and returns whatever it currently reports.
        /// </summary>
        private Func<AndroidActivity> _getMainActivity;

        public new static AndroidAppConfig Instance
        {
            get
            {
                lock (SyncLock)
                {
                    // The cast throws InvalidCastException if the base instance is a different
                    // AppConfigBase subclass, and a null base instance comes back as null.
                    return (AndroidAppConfig)AppConfigBase.Instance;
                }
            }
        }

        public AndroidActivity MainActivity
        {
            get
            {
                lock (SyncLock)
                {
                    return _getMainActivity?.Invoke();
                }
            }
        }

        protected virtual void RegisterServices()
        {
            DependencyService.Register<ILog, AndroidLog>();
            DependencyService.Register<IAppInformation, AndroidAppInformation>();
            DependencyService.Register<IDeviceInformation, AndroidDeviceInformation>();
            // Unlike the type registrations around it, this passes one ready-made object, so every
            // lookup of IReminderService shares that instance.
            DependencyService.RegisterSingleton<IReminderService>(new AndroidReminderService());
            DependencyService.Register<IApplication, AndroidApplication>();
            DependencyService.Register<IUiInterface, AndroidUiInterface>();
        }

        protected void InitializeMainActivity(Func<AndroidActivity> getMainActivity)
        {
            // A null argument is ignored, leaving any earlier delegate in place.
            if (getMainActivity != null)
            {
                lock (SyncLock)
                {
                    _getMainActivity = getMainActivity;
                }
            }
        }
    }
}
