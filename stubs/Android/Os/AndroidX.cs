// Stands in for AndroidX (Core: NotificationManagerCompat, AlarmManagerCompat, ContextCompat;
// Activity: ComponentActivity and the activity-result API; AppCompat: AppCompatActivity), backed by
// the device in Android.StandIn.Phone.
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.StandIn;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;

namespace AndroidX.Core.App
{
    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => Phone.Profile.NotificationsEnabled;

        public void Notify(int id, Notification notification)
        {
            Phone.Post(id, notification);
        }
    }

    public static class AlarmManagerCompat
    {
        public static void SetExact(AlarmManager alarmManager, int type, long triggerAtMillis, PendingIntent operation)
        {
            // The alarm manager argument is ignored and the alarm goes straight to Phone. AndroidX
            // calls setExact on the given manager.
            Phone.SetAlarm(type, triggerAtMillis, operation.Record, "exact");
        }

        public static void SetExactAndAllowWhileIdle(AlarmManager alarmManager, int type, long triggerAtMillis, PendingIntent operation)
        {
            Phone.SetAlarm(type, triggerAtMillis, operation.Record, "exact, while idle");
        }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Phone.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity, IActivityResultCaller
    {
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback)
        {
            // AndroidX throws when an activity registers after it has started, but this stub
            // accepts registration at any time.
            return new ActivityResultLauncher(contract, callback);
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Activity.ComponentActivity
    {
    }
}

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback : Android.Runtime.IJavaObject
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    public interface IActivityResultCaller : Android.Runtime.IJavaObject
    {
        ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback);
    }

    public sealed class ActivityResultLauncher : Java.Lang.Object
    {
        private readonly ActivityResultContract _contract;
        private readonly IActivityResultCallback _callback;

        internal ActivityResultLauncher(ActivityResultContract contract, IActivityResultCallback callback)
        {
            _contract = contract;
            _callback = callback;
        }

        /// <summary>
        /// Shows the system's screen; its answer reaches the callback later, on the caller's
        /// synchronization context (the main thread) when there is one.
        /// </summary>
        public void Launch(Java.Lang.Object input)
        {
            var context = SynchronizationContext.Current;
            SendOrPostCallback answer = _ => _callback.OnActivityResult(_contract.Answer(input));
            if (context != null)
            {
                context.Post(answer, null);
            }
            else
            {
                // With no synchronization context, the callback runs on a thread-pool thread.
                // AndroidX delivers activity results on the main thread.
                Task.Run(() => answer(null));
            }
        }
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        /// <summary>What the system's screen answers for the input.</summary>
        internal abstract Java.Lang.Object Answer(Java.Lang.Object input);
    }

    public static class ActivityResultContracts
    {
        public class RequestPermission : ActivityResultContract
        {
            internal override Java.Lang.Object Answer(Java.Lang.Object input)
            {
                return new Java.Lang.Boolean(Phone.RequestPermission(input.ToString()));
            }
        }
    }
}
