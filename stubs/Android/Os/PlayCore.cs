// Stands in for the Play Core in-app update library (Xamarin.Google.Android.Play.Core.AppUpdate,
// .Tasks): the store of this device holds no build newer than the installed one.
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Xamarin.Google.Android.Play.Core.Tasks;

namespace Xamarin.Google.Android.Play.Core.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    /// <summary>
    /// The store answers at once, so a task is complete when made; as in Play Core, a listener added
    /// to a complete task is called at once.
    /// </summary>
    public class Task : Java.Lang.Object
    {
        private readonly Java.Lang.Object _result;

        internal Task(Java.Lang.Object result, Java.Lang.Exception exception)
        {
            _result = result;
            Exception = exception;
        }

        public Java.Lang.Exception Exception { get; }

        public bool IsSuccessful => Exception == null;

        /// <summary>The result; a failure of exceptionType is thrown as is, any other wrapped.</summary>
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType)
        {
            if (Exception != null)
            {
                throw exceptionType.Type.IsInstanceOfType(Exception) ? Exception : new Java.Lang.Exception("RuntimeExecutionException: " + Exception.Message);
            }

            return _result;
        }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            listener.OnComplete(this);
            return this;
        }
    }
}

namespace Xamarin.Google.Android.Play.Core.AppUpdate
{
    public static class UpdateAvailability
    {
        public const int UpdateNotAvailable = 1;
        public const int UpdateAvailable = 2;
    }

    public static class AppUpdateType
    {
        public const int Flexible = 0;
        public const int Immediate = 1;
    }

    public class AppUpdateInfo : Java.Lang.Object
    {
        private readonly int _updateAvailability;

        internal AppUpdateInfo(int updateAvailability)
        {
            _updateAvailability = updateAvailability;
        }

        public int UpdateAvailability() => _updateAvailability;

        /// <summary>Both update types are allowed whenever an update is available.</summary>
        public bool IsUpdateTypeAllowed(int appUpdateType) => _updateAvailability == AppUpdate.UpdateAvailability.UpdateAvailable;
    }

    public class AppUpdateOptions : Java.Lang.Object
    {
        internal int Type;

        public static AppUpdateOptions DefaultOptions(int appUpdateType) => new AppUpdateOptions { Type = appUpdateType };
    }

    public interface IAppUpdateManager : IJavaObject
    {
        Task AppUpdateInfo { get; }

        bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, Activity activity, AppUpdateOptions options, int requestCode);
    }

    public static class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(Context context) => new StoreAppUpdateManager();

        private class StoreAppUpdateManager : Java.Lang.Object, IAppUpdateManager
        {
            public Task AppUpdateInfo => new Task(new AppUpdateInfo(UpdateAvailability.UpdateNotAvailable), null);

            /// <summary>Recorded; the flow starts only for an info that offers an update.</summary>
            public bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, Activity activity, AppUpdateOptions options, int requestCode)
            {
                var started = appUpdateInfo.UpdateAvailability() == UpdateAvailability.UpdateAvailable;
                Phone.Print($"[play] update flow ({(options.Type == AppUpdateType.Immediate ? "immediate" : "flexible")}, request {requestCode}): {(started ? "started" : "no update")}");
                return started;
            }
        }
    }
}
