// Stands in for Mono.Android's Android.Content (Context, Intent, BroadcastReceiver, PM, Res),
// Android.Util (Log, DisplayMetrics) and Android.Net.Uri, backed by the device in Android.StandIn.Phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        public string PackageName => Phone.PackageName;

        public PackageManager PackageManager => new PackageManager();

        public Resources Resources => new Resources();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AlarmService:
                    return new AlarmManager();
                case NotificationService:
                    return new NotificationManager();
                default:
                    return null;
            }
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        /// <summary>The target class (the explicit component), or null.</summary>
        internal Type Component;
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        /// <summary>
        /// The context argument is ignored and only the type is kept, whereas Android builds the
        /// component from the context's package name together with the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        internal Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;

        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        /// <summary>
        /// Android's Intent.toString prints "(has extras)" in place of the extras and gives the
        /// component as package/class; this lists every extra and uses the .NET full type name.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Component != null) parts.Add("cmp=" + Component.FullName);
            if (Extras.Count > 0) parts.Add("extras={" + string.Join(", ", Extras.Select(e => e.Key + "=" + e.Value)) + "}");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; internal set; }

        public string VersionName { get; internal set; }
    }

    /// <summary>
    /// Knows the one installed app, as its AndroidManifest.xml describes it.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Phone.PackageName)
            {
                // A plain Java.Lang.Exception whose message starts with NameNotFoundException is
                // thrown, where Android throws PackageManager.NameNotFoundException itself.
                throw new Java.Lang.Exception("NameNotFoundException: " + packageName);
            }

            return new PackageInfo { VersionCode = Phone.VersionCode, VersionName = Phone.VersionName };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics
        {
            Density = Phone.Profile.Density,
            ScaledDensity = Phone.Profile.ScaledDensity,
            WidthPixels = Phone.Profile.WidthPixels,
            HeightPixels = Phone.Profile.HeightPixels
        };
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public float ScaledDensity { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }

    /// <summary>
    /// The logcat: writes "I/tag: message" lines to the console (and Phone.Log).
    /// </summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string priority, string tag, string msg)
        {
            Phone.Print($"{priority}/{tag}: {msg}");
            // Always returns 0, where Android's Log methods return the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The parts are joined as given, so "tel" and "123 456" give "tel:123 456", whereas
        /// Android encodes the scheme-specific part and fragment and throws for a null scheme or
        /// ssp.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        }

        public override string ToString() => _text;
    }
}
