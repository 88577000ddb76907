/*
 * Provides app-level actions on Android: closing the app, opening its system settings page, and
 * checking for and starting Google Play in-app updates. IsUpdateAvailable stores the update info
 * it fetches, and Update consumes that stored info, so Update starts a flow only after a check has
 * run. The stored info is cleared when it is used or when a check fails. PlayTask adapts a Play
 * Core task's completion listener to a .NET Task.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.Tasks;
using Task = Xamarin.Google.Android.Play.Core.Tasks.Task;

namespace AndroidClassLibrary.Services
{
    public class AndroidApplication : WasteXApp.Services.IApplication
    {
        private Activity MainActivity => AndroidAppConfig.Instance.MainActivity;
        /// <summary>
        /// The update manager is created on first use, so it is made only when an update check or
        /// flow runs.
        /// </summary>
        private readonly Lazy<IAppUpdateManager> _appUpdateManager;
        private AppUpdateInfo _appUpdateInfo = null;

        public AndroidApplication()
        {
            _appUpdateManager = new Lazy<IAppUpdateManager>(() =>
            {
                return AppUpdateManagerFactory.Create(Application.Context);
            });
        }

        public void Close()
        {
            // Finishes the activity and those below it in its task, then kills the process.
            MainActivity?.FinishAffinity();
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        public void OpenSettings()
        {
            MainActivity.StartActivity(new Intent().SetAction("android.settings.APPLICATION_DETAILS_SETTINGS").SetData(Android.Net.Uri.FromParts("package", Android.App.Application.Context.PackageName, null)));
        }

        public async Task<bool> IsUpdateAvailable()
        {
            try
            {
                _appUpdateInfo = await new PlayTask<AppUpdateInfo>(_appUpdateManager.Value.AppUpdateInfo).Task;
                return _appUpdateInfo.UpdateAvailability() == UpdateAvailability.UpdateAvailable;
            }
            catch (Exception)
            {

            }
            // Any failure, including a Play services error, falls through to here and is reported
            // as no update.
            _appUpdateInfo = null;
            return false;
        }

        public Task<bool?> Update()
        {
            // Proceeds for any availability other than not-available, such as an update already in
            // progress, not just for a new update.
            if (_appUpdateInfo != null && _appUpdateInfo.UpdateAvailability() != UpdateAvailability.UpdateNotAvailable)
            {
                var orgAppUpdateInfo = _appUpdateInfo;
                // The stored info is cleared before starting, so a second Update returns null
                // until another check runs.
                _appUpdateInfo = null;
                // Uses an immediate update when Play allows one, otherwise a flexible update.
                _appUpdateManager.Value.StartUpdateFlowForResult(orgAppUpdateInfo, MainActivity, AppUpdateOptions.DefaultOptions(orgAppUpdateInfo.IsUpdateTypeAllowed(AppUpdateType.Immediate) ? AppUpdateType.Immediate : AppUpdateType.Flexible), 1111630081);
                // True means the flow was started, not that the update finished.
                return System.Threading.Tasks.Task.FromResult<bool?>(true);
            }
            return System.Threading.Tasks.Task.FromResult<bool?>(null);
        }

        private class PlayTask<TResult> : Java.Lang.Object, IOnCompleteListener where TResult : class, IJavaObject
        {
            private readonly TaskCompletionSource<TResult> _tcs;
            public System.Threading.Tasks.Task<TResult> Task => _tcs.Task;

            public PlayTask(Task playTask)
            {
                // The completion source is created before the listener is attached, because a
                // task that is already complete calls the listener at once.
                _tcs = new TaskCompletionSource<TResult>();
                playTask.AddOnCompleteListener(this);
            }

            public void OnComplete(Task playTask)
            {
                // An exception faults the task; otherwise success fetches the result cast to
                // TResult, and any other outcome cancels the task.
                if (playTask.Exception is Java.Lang.Exception exception)
                {
                    _tcs.TrySetException(exception);
                }
                else if (playTask.IsSuccessful)
                {
                    var objectClass = Java.Lang.Class.FromType(typeof(TResult));
                    var result = playTask.GetResult(objectClass).JavaCast<TResult>();
                    _tcs.TrySetResult(result);
                }
                else
                {
                    _tcs.TrySetCanceled();
                }
            }
        }
    }
}
