/*
 * The launcher activity. It starts on the splash theme, switches to the main theme, and boots the
 * shared app through AppConfig. Its post-initialize callback runs on every OnCreate, so a
 * recreated activity reloads the existing App and initializes the Android reminder service again.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidClassLibrary.Services;
using Microsoft.AppCenter.Analytics;
using WasteXApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WasteXApp.Droid
{
    [Activity(Icon = "@drawable/icon",
        Theme = "@style/MainTheme.Splash",
        MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static Activity Current { get; private set; }

        #region OnCreate()

        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = AndroidClassLibrary.Resource.Layout.Tabbar;
            ToolbarResource = AndroidClassLibrary.Resource.Layout.Toolbar;

#pragma warning disable CA1416
            // Replaces the splash theme before base.OnCreate builds any views.
            SetTheme(Resource.Style.MainTheme);
#pragma warning restore CA1416

            base.OnCreate(bundle);

            // This is set before Initialize, because the getter lambda reads Current lazily. Each
            // new instance overwrites it.
            Current = this;
            
            AppConfig
                .Instance
                .Initialize(this, () => Current, delegate
                {
                    Analytics.TrackEvent("OnCreate: Initialized");

                    var reminderService =
                        DependencyService.Get<IReminderService>()
                        as AndroidReminderService;
                    // Skipped when the registered IReminderService is not the Android
                    // implementation.
                    if (reminderService != null)
                        reminderService.Initialize();

                    LoadApplication(App.Instance);
                    App.Instance.InitializeMainPage();
                }
                );
        }

        #endregion

    }
}
