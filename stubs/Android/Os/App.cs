// Stands in for Mono.Android's Android.App (Application, Activity, the manifest attributes,
// PendingIntent, AlarmManager, notifications) and Android.OS (Bundle, Build, Process); the system
// side lives in Android.StandIn.Phone.
using System;
using System.Text.Json.Serialization;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    public class Application : Context
    {
        private static readonly Application _context = new Application();

        /// <summary>The application context of the one app on the device.</summary>
        public static Context Context
        {
            get
            {
                Phone.EnsureStarted();
                return _context;
            }
        }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate()
        {
            // Android passes null here when there is no saved state, but this stub always passes
            // Bundle.Empty.
            OnCreate(Bundle.Empty);
        }

        public void SetTheme(int resId)
        {
            // The theme id is only printed and no theme is applied, unlike Android's setTheme.
            Phone.Print($"[activity] {GetType().Name} theme 0x{resId:X8}");
        }

        public void StartActivity(Intent intent)
        {
            // The intent is only printed; no activity starts and no new screen appears, unlike
            // Android's startActivity.
            Phone.Print($"[start activity] {intent}");
        }

        public void FinishAffinity()
        {
            // Only a line is printed and no activity finishes, unlike Android's finishAffinity.
            Phone.Print($"[activity finished] {GetType().Name} and the activities below it");
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        None = 0,
        Mutable = 0x02000000,
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000
    }

    /// <summary>
    /// A token for a system-held intent: the same kind, request code and intent (extras aside)
    /// give the same one (see Phone.GetPendingIntent).
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        internal readonly PendingIntentRecord Record;

        private PendingIntent(PendingIntentRecord record)
        {
            Record = record;
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(Phone.GetPendingIntent("broadcast", requestCode, intent, flags));
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(Phone.GetPendingIntent("activity", requestCode, intent, flags));
        }

        public void Send()
        {
            Phone.Send(Record);
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1
    }

    public class AlarmManager : Java.Lang.Object
    {
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Phone.SetAlarm((int)type, triggerAtMillis, operation.Record, "inexact");
        }

        public void Cancel(PendingIntent operation)
        {
            Phone.CancelAlarms(operation.Record);
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public class Notification : Java.Lang.Object
    {
        internal PendingIntent ContentIntent;
        internal PendingIntent DeleteIntent;
        internal int SmallIcon;
        internal string Title;
        internal string Text;
        internal long When;
        internal NotificationDefaults Defaults;
        internal string ChannelId;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentIntent(PendingIntent intent) => Set(() => _notification.ContentIntent = intent);

            public Builder SetDeleteIntent(PendingIntent intent) => Set(() => _notification.DeleteIntent = intent);

            public Builder SetSmallIcon(int icon) => Set(() => _notification.SmallIcon = icon);

            public Builder SetContentTitle(string title) => Set(() => _notification.Title = title);

            public Builder SetContentText(string text) => Set(() => _notification.Text = text);

            public Builder SetWhen(long when) => Set(() => _notification.When = when);

            public Builder SetDefaults(NotificationDefaults defaults) => Set(() => _notification.Defaults = defaults);

            public Builder SetChannelId(string channelId) => Set(() => _notification.ChannelId = channelId);

            private Builder Set(Action set)
            {
                set();
                return this;
            }

            public Notification Build() => (Notification)_notification.MemberwiseClone();
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public NotificationImportance Importance { get; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        [JsonInclude]
        internal bool Lights { get; set; }

        [JsonInclude]
        internal bool Vibration { get; set; }

        public void EnableLights(bool lights)
        {
            Lights = lights;
        }

        public void EnableVibration(bool vibration)
        {
            Vibration = vibration;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Phone.CreateChannel(channel);
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        public static Bundle Empty { get; } = new Bundle();
    }

    public enum BuildVersionCodes
    {
        O = 26,
        S = 31
    }

    /// <summary>The build fields of the device profile (device.json).</summary>
    public class Build : Java.Lang.Object
    {
        public static string Brand => Phone.Profile.Brand;

        public static string Device => Phone.Profile.Device;

        public static string Fingerprint => Phone.Profile.Fingerprint;

        public static string Manufacturer => Phone.Profile.Manufacturer;

        public static string Model => Phone.Profile.Model;

        public static string Product => Phone.Profile.Product;

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.Profile.SdkInt;
        }
    }

    public class Process : Java.Lang.Object
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>Recorded and printed; the .NET process goes on.</summary>
        public static void KillProcess(int pid)
        {
            Phone.Print($"[process killed] pid {pid}");
        }
    }
}
