// Stands in for the Android device and its system services (package manager, alarm manager,
// notification manager, permission dialog, broadcasts): the device control used by the start
// program and the tests. Its state lives in a folder (device.json: the profile and settings;
// state.json: alarms, notifications, channels; files/: the app's files) so a later run sees it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.StandIn
{
    /// <summary>The device profile and settings (device.json).</summary>
    public class DeviceProfile
    {
        public string Manufacturer { get; set; } = "Google";
        public string Brand { get; set; } = "google";
        public string Model { get; set; } = "Pixel 7";
        public string Device { get; set; } = "panther";
        public string Product { get; set; } = "panther";
        public string Fingerprint { get; set; } = "google/panther/panther:13/TQ3A.230901.001/10750268:user/release-keys";
        public int SdkInt { get; set; } = 33;
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2400;
        public bool NotificationsEnabled { get; set; } = true;
        public bool PostNotificationsGranted { get; set; }
        /// <summary>"allow" or "deny": what the user answers in the permission dialog.</summary>
        public string PermissionDialogAnswer { get; set; } = "allow";
    }

    /// <summary>The system's record of a PendingIntent: kind, request code, target, action, extras.</summary>
    public class PendingIntentRecord
    {
        public string Kind { get; set; }
        public int RequestCode { get; set; }
        /// <summary>Assembly-qualified name of the target class.</summary>
        public string Target { get; set; }
        public string Action { get; set; }
        /// <summary>Each extra as name, type (string, bool, int) and value.</summary>
        public List<string[]> Extras { get; set; }

        public Intent ToIntent()
        {
            var intent = new Intent(Action) { Component = Target == null ? null : Type.GetType(Target, true) };
            foreach (var extra in Extras)
            {
                intent.Extras[extra[0]] = extra[1] == "bool" ? bool.Parse(extra[2]) : extra[1] == "int" ? int.Parse(extra[2]) : (object)extra[2];
            }

            return intent;
        }

        public override string ToString() => $"{Kind} #{RequestCode} {ToIntent()}";
    }

    public class Alarm
    {
        public long TriggerAtMillis { get; set; }
        /// <summary>AlarmType: 0 RTC_WAKEUP, 1 RTC.</summary>
        public int Type { get; set; }
        public string Kind { get; set; }
        public PendingIntentRecord Operation { get; set; }

        /// <summary>The trigger time in the device's time zone.</summary>
        [JsonIgnore]
        public DateTime Time => DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).LocalDateTime;

        public override string ToString() => $"{Time:yyyy-MM-dd HH:mm:ss.fff} ({Kind}, {(Type == (int)AlarmType.RtcWakeup ? "RTC_WAKEUP" : "RTC")}) {Operation}";
    }

    public class PostedNotification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public bool Sound { get; set; }
        public string ChannelId { get; set; }
        public long When { get; set; }
        public PendingIntentRecord ContentIntent { get; set; }
        public PendingIntentRecord DeleteIntent { get; set; }

        public override string ToString() => $"#{Id} \"{Title}\" \"{Text}\" sound {(Sound ? "yes" : "no")}, channel {ChannelId}";
    }

    public static class Phone
    {
        private class DeviceState
        {
            public List<Alarm> Alarms { get; set; } = new List<Alarm>();
            public List<PostedNotification> Notifications { get; set; } = new List<PostedNotification>();
            public List<NotificationChannel> Channels { get; set; } = new List<NotificationChannel>();
        }

        private const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        private static readonly object Sync = new object();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };
        /// <summary>The PendingIntents the system holds (those of alarms and notifications, and those made in this run).</summary>
        private static readonly List<PendingIntentRecord> Records = new List<PendingIntentRecord>();
        private static DeviceState _state;
        private static DeviceProfile _profile;
        private static List<string> _permissions;

        public static string DeviceDir { get; private set; }

        /// <summary>The app's files folder (kept between runs).</summary>
        public static string FilesDir
        {
            get
            {
                EnsureStarted();
                return Path.Combine(DeviceDir, "files");
            }
        }

        /// <summary>Change it, then SaveProfile() to keep it in device.json.</summary>
        public static DeviceProfile Profile
        {
            get
            {
                EnsureStarted();
                return _profile;
            }
        }

        /// <summary>Everything the device printed, logcat lines included.</summary>
        public static List<string> Log { get; } = new List<string>();

        public static IReadOnlyList<Alarm> Alarms => Snapshot(State.Alarms);

        public static IReadOnlyList<PostedNotification> Notifications => Snapshot(State.Notifications);

        internal static string PackageName { get; private set; }
        internal static string VersionName { get; private set; }
        internal static int VersionCode { get; private set; }

        private static DeviceState State
        {
            get
            {
                EnsureStarted();
                return _state;
            }
        }

        /// <summary>
        /// Turns the device on: the folder is deviceDir, else env DEVICE_DIR, else ./.device; reads
        /// (or writes the default) device.json, the kept alarms and notifications, and the app's
        /// AndroidManifest.xml beside the running program.
        /// </summary>
        public static void Start(string deviceDir = null)
        {
            lock (Sync)
            {
                DeviceDir = Path.GetFullPath(deviceDir ?? Environment.GetEnvironmentVariable("DEVICE_DIR") ?? ".device");
                Directory.CreateDirectory(Path.Combine(DeviceDir, "files"));
                _profile = Read<DeviceProfile>("device.json") ?? new DeviceProfile();
                SaveProfile();
                _state = Read<DeviceState>("state.json") ?? new DeviceState();
                Records.Clear();
                foreach (var alarm in _state.Alarms)
                {
                    alarm.Operation = Intern(alarm.Operation);
                }

                foreach (var notification in _state.Notifications)
                {
                    notification.ContentIntent = Intern(notification.ContentIntent);
                    notification.DeleteIntent = Intern(notification.DeleteIntent);
                }

                XNamespace android = "http://schemas.android.com/apk/res/android";
                var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
                PackageName = (string)manifest.Attribute("package");
                VersionCode = (int)manifest.Attribute(android + "versionCode");
                VersionName = (string)manifest.Attribute(android + "versionName");
                _permissions = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")).ToList();
            }

            Print($"[device] {_profile.Manufacturer} {_profile.Model}, SDK {_profile.SdkInt}, {DeviceDir}: {PackageName} {VersionName} ({VersionCode}), {_state.Alarms.Count} alarm(s), {_state.Notifications.Count} notification(s)");
        }

        internal static void EnsureStarted()
        {
            lock (Sync)
            {
                if (_state == null)
                {
                    Start();
                }
            }
        }

        public static void SaveProfile()
        {
            File.WriteAllText(Path.Combine(DeviceDir, "device.json"), JsonSerializer.Serialize(_profile, JsonOptions));
        }

        /// <summary>Creates the activity and calls its OnCreate, as tapping the launcher icon does.</summary>
        public static TActivity Launch<TActivity>() where TActivity : Activity, new()
        {
            return (TActivity)Launch(typeof(TActivity));
        }

        private static Activity Launch(Type type)
        {
            EnsureStarted();
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            Print($"[activity] launch {type.FullName}");
            var activity = (Activity)Activator.CreateInstance(type);
            activity.PerformCreate();
            return activity;
        }

        /// <summary>
        /// Sends a system broadcast to every receiver whose IntentFilter lists the action; a boot
        /// (BOOT_COMPLETED) first clears the alarms and notifications, as a restart does.
        /// </summary>
        public static void SendBroadcast(string action)
        {
            if (action == Intent.ActionBootCompleted)
            {
                lock (Sync)
                {
                    State.Alarms.Clear();
                    State.Notifications.Clear();
                    Records.Clear();
                    Save();
                }

                Print("[device] boot: alarms and notifications cleared");
            }

            var receivers = LoadedTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action))).ToList();
            Print($"[broadcast] {action} -> {string.Join(", ", receivers.Select(r => r.FullName))}");
            foreach (var receiver in receivers)
            {
                Deliver(receiver, new Intent(action));
            }
        }

        /// <summary>Delivers every alarm due at now (default: the current time) and removes it; returns how many.</summary>
        public static int FireDueAlarms(DateTime? now = null)
        {
            var at = new DateTimeOffset(now ?? DateTime.Now).ToUnixTimeMilliseconds();
            List<Alarm> due;
            lock (Sync)
            {
                due = State.Alarms.Where(a => a.TriggerAtMillis <= at).OrderBy(a => a.TriggerAtMillis).ToList();
            }

            var count = 0;
            foreach (var alarm in due)
            {
                lock (Sync)
                {
                    // A receiver of an earlier alarm may have cancelled or replaced this one.
                    if (!State.Alarms.Remove(alarm))
                    {
                        continue;
                    }

                    Save();
                }

                Print($"[alarm fired] {alarm}");
                Send(alarm.Operation);
                count++;
            }

            return count;
        }

        /// <summary>The user swipes the notification away: it goes, and its delete intent is sent.</summary>
        public static void DismissNotification(int index)
        {
            PostedNotification notification;
            lock (Sync)
            {
                notification = State.Notifications[index];
                State.Notifications.RemoveAt(index);
                Save();
            }

            Print($"[notification dismissed] {notification}");
            if (notification.DeleteIntent != null)
            {
                Send(notification.DeleteIntent);
            }
        }

        private static List<T> Snapshot<T>(List<T> list)
        {
            lock (Sync)
            {
                return list.ToList();
            }
        }

        internal static void Print(string line)
        {
            lock (Log)
            {
                Log.Add(line);
            }

            Console.WriteLine(line);
        }

        internal static IEnumerable<Type> LoadedTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try
                {
                    return a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(t => t != null).ToArray();
                }
            });
        }

        #region System services

        /// <summary>
        /// Android's identity rule: the same kind, request code, target and action give the system's
        /// existing PendingIntent; its extras are replaced only with UpdateCurrent.
        /// </summary>
        internal static PendingIntentRecord GetPendingIntent(string kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The rule is tested against the device's SdkInt, whereas Android applies it by the
            // app's target SDK, so an app targeting an older SDK on an S device would not throw
            // there.
            if (Profile.SdkInt >= (int)BuildVersionCodes.S && (flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0)
            {
                throw new Java.Lang.Exception("IllegalArgumentException: targeting S+ requires FLAG_IMMUTABLE or FLAG_MUTABLE when creating a PendingIntent");
            }

            var record = new PendingIntentRecord
            {
                Kind = kind,
                RequestCode = requestCode,
                Target = intent.Component?.AssemblyQualifiedName,
                Action = intent.Action,
                Extras = intent.Extras.Select(e => new[] { e.Key, e.Value is bool ? "bool" : e.Value is int ? "int" : "string", e.Value?.ToString() }).ToList()
            };
            lock (Sync)
            {
                var existing = Intern(record);
                if (existing != record && flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                {
                    existing.Extras = record.Extras;
                    Save();
                }

                return existing;
            }
        }

        private static PendingIntentRecord Intern(PendingIntentRecord record)
        {
            if (record == null)
            {
                return null;
            }

            // The match uses kind, request code, target and action only, whereas Android's
            // Intent.filterEquals also compares data, type and categories. Here, two intents that
            // differ only in Data share one record. As on Android, extras play no part in the
            // match.
            var existing = Records.FirstOrDefault(r => r.Kind == record.Kind && r.RequestCode == record.RequestCode && r.Target == record.Target && r.Action == record.Action);
            if (existing != null)
            {
                return existing;
            }

            Records.Add(record);
            return record;
        }

        internal static void Send(PendingIntentRecord record)
        {
            var intent = record.ToIntent();
            if (record.Kind == "activity")
            {
                Launch(intent.Component);
            }
            else
            {
                Deliver(intent.Component, intent);
            }
        }

        /// <summary>A new receiver instance gets the intent; an exception ends the app's process, not the device.</summary>
        private static void Deliver(Type receiverType, Intent intent)
        {
            Print($"[deliver] {intent} -> {receiverType.Name}");
            try
            {
                ((BroadcastReceiver)Activator.CreateInstance(receiverType)).OnReceive(Application.Context, intent);
            }
            catch (Exception ex)
            {
                // The error is only printed and the run goes on, with the app's static state
                // intact, whereas on Android an uncaught exception in OnReceive kills the app's
                // process.
                Print($"[app crashed] {receiverType.Name}: {ex}");
            }
        }

        /// <summary>Setting an alarm for a PendingIntent replaces the alarm it had.</summary>
        internal static void SetAlarm(int type, long triggerAtMillis, PendingIntentRecord operation, string kind)
        {
            var alarm = new Alarm { TriggerAtMillis = triggerAtMillis, Type = type, Kind = kind, Operation = operation };
            lock (Sync)
            {
                State.Alarms.RemoveAll(a => a.Operation == operation);
                State.Alarms.Add(alarm);
                Save();
            }

            Print($"[alarm set] {alarm}");
        }

        internal static void CancelAlarms(PendingIntentRecord operation)
        {
            int removed;
            lock (Sync)
            {
                removed = State.Alarms.RemoveAll(a => a.Operation == operation);
                Save();
            }

            if (removed > 0)
            {
                Print($"[alarm cancelled] {operation.Kind} #{operation.RequestCode}");
            }
        }

        internal static void CreateChannel(NotificationChannel channel)
        {
            lock (Sync)
            {
                // An existing channel keeps its settings; only its name follows the app.
                var existing = State.Channels.FirstOrDefault(c => c.Id == channel.Id);
                if (existing != null)
                {
                    // Android also accepts a new description and, if the user has not changed the
                    // channel, a lower importance for an existing channel; here only the name is
                    // taken, and nothing is printed.
                    existing.Name = channel.Name;
                    Save();
                    return;
                }

                State.Channels.Add(channel);
                Save();
            }

            Print($"[channel] {channel.Id} \"{channel.Name}\", importance {channel.Importance}");
        }

        /// <summary>Notify: the same id replaces the posted notification.</summary>
        internal static void Post(int id, Notification notification)
        {
            if (notification.SmallIcon == 0)
            {
                // Android throws IllegalArgumentException with this text; here it is a
                // Java.Lang.Exception whose message carries the exception name.
                throw new Java.Lang.Exception("IllegalArgumentException: Invalid notification (no valid small icon)");
            }

            if (!Profile.NotificationsEnabled)
            {
                Print($"[notification blocked] #{id} \"{notification.Title}\": notifications are off");
                return;
            }

            var posted = new PostedNotification
            {
                Id = id,
                Title = notification.Title,
                Text = notification.Text,
                Sound = notification.Defaults.HasFlag(NotificationDefaults.Sound),
                ChannelId = notification.ChannelId,
                When = notification.When,
                ContentIntent = notification.ContentIntent?.Record,
                DeleteIntent = notification.DeleteIntent?.Record
            };
            lock (Sync)
            {
                // The channel check depends on the device's SdkInt rather than the app's target
                // SDK. A notification without a channel is dropped on O and later, as on Android,
                // which decides by the app's target SDK.
                if (Profile.SdkInt >= (int)BuildVersionCodes.O && !State.Channels.Any(c => c.Id == posted.ChannelId))
                {
                    Print($"[notification dropped] #{id}: no channel \"{posted.ChannelId}\"");
                    return;
                }

                State.Notifications.RemoveAll(n => n.Id == id);
                State.Notifications.Add(posted);
                Save();
            }

            Print($"[notification] {posted}");
        }

        /// <summary>Normal permissions are granted by the manifest; POST_NOTIFICATIONS also by the user.</summary>
        internal static bool IsGranted(string permission)
        {
            EnsureStarted();
            // Every declared permission other than POST_NOTIFICATIONS counts as granted, whereas
            // Android makes dangerous permissions such as CAMERA wait for the user on SDK 23 and
            // later. POST_NOTIFICATIONS needs the user's grant here on any SdkInt, whereas devices
            // below SDK 33 have no such runtime permission.
            return _permissions.Contains(permission) && (permission != PostNotifications || _profile.PostNotificationsGranted);
        }

        /// <summary>The permission dialog, answered by the device setting PermissionDialogAnswer.</summary>
        internal static bool RequestPermission(string permission)
        {
            if (IsGranted(permission) || !_permissions.Contains(permission))
            {
                return IsGranted(permission);
            }

            Print($"[permission dialog] {permission}: {Profile.PermissionDialogAnswer}");
            if (Profile.PermissionDialogAnswer == "allow" && permission == PostNotifications)
            {
                Profile.PostNotificationsGranted = true;
                SaveProfile();
            }

            return IsGranted(permission);
        }

        #endregion

        private static T Read<T>(string name)
        {
            var path = Path.Combine(DeviceDir, name);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions) : default(T);
        }

        private static void Save()
        {
            File.WriteAllText(Path.Combine(DeviceDir, "state.json"), JsonSerializer.Serialize(_state, JsonOptions));
        }
    }
}
