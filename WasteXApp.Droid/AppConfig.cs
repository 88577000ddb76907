/*
 * A configuration singleton that runs the one-time Android startup of the shared app. Instance
 * lazily creates an AppConfig and stores it in AppConfigBase.Instance, so every receiver and
 * activity gets the same object. Initialize serializes callers on AppConfigBase.SyncLock and runs
 * setup only while App.Instance is null.
 */
using System;
using Android.Content;
using AndroidClassLibrary;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WasteXApp.Shared;
using Xamarin.Forms;

namespace WasteXApp.Droid
{
    using Services = WasteXApp.Services;

    public class AppConfig : AndroidAppConfig
    {
        #region Singleton implementation

        /// <summary>
        /// Creation here is not under SyncLock, and the cast throws if another AppConfigBase
        /// subclass was stored first.
        /// </summary>
        public new static AppConfig Instance 
        {
            get
            {
                var instance = Services.AppConfigBase.Instance;
                if (instance == null)
                {
                    instance = new AppConfig();
                    Services.AppConfigBase.Instance = instance;
                }

                return (AppConfig) instance;
            }
        }

        #endregion

        #region Methods

        public void Initialize(Context context, Func<Android.App.Activity> getMainActivity, Action postInitializeAction)
        {
            lock (Services.AppConfigBase.SyncLock)
            {
                // App Center starts first and App is created last, after Forms and service
                // registration.
                if (App.Instance == null)
                {
                    InitializeAppCenter();

                    InitializeForms(context);

                    InitializeIoc();

                    InitializeMainActivity(getMainActivity);

                    Xamarin.Forms.Application.Current = new App();
                }

                // This runs on every call, even when setup was skipped, and it still holds
                // SyncLock while it runs.
                if (postInitializeAction != null)
                    postInitializeAction();
            }
        }

        private static void InitializeForms(Context context)
        {
            // Receivers reach this with a plain Context and no saved state, so an empty bundle is
            // passed.
            Xamarin.Forms.Forms.Init(context, Android.OS.Bundle.Empty);
        }

        private void InitializeIoc()
        {
            RegisterServices();
            SharedCustomerAppConfig.RegisterServices();
        }

        private static void InitializeAppCenter()
        {
            AppCenter.Start(Customer.HockeyAppId,
                typeof(Analytics),
                typeof(Crashes));
        }

        #endregion

        #region IocBuilder

        protected override void RegisterServices()
        {
            base.RegisterServices();
        }

        #endregion
    }
}
