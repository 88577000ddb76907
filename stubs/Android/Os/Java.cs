// Stands in for the Java runtime types of Mono.Android (Java.Lang, Java.Util) and for
// Android.Runtime (IJavaObject, JavaCast, ResourceIdManager).
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Java-side object; converts to and from the .NET values Java boxes.
    /// </summary>
    public class Object : Android.Runtime.IJavaObject
    {
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator bool(Object value) => ((Boolean)value).BooleanValue();
    }

    public sealed class String : Object
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }

    public sealed class Boolean : Object
    {
        private readonly bool _value;

        public Boolean(bool value)
        {
            _value = value;
        }

        public bool BooleanValue() => _value;

        public override string ToString() => _value ? "true" : "false";
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public sealed class Class : Object
    {
        internal Type Type { get; private set; }

        public static Class FromType(Type type) => new Class { Type = type };
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Util
{
    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14
    }

    /// <summary>
    /// A lenient Gregorian calendar in the device's time zone; a new instance holds the current time.
    /// </summary>
    public class Calendar : Java.Lang.Object
    {
        private readonly int[] _fields = new int[15];

        public static Calendar Instance
        {
            get
            {
                var now = DateTime.Now;
                var calendar = new Calendar();
                calendar._fields[(int)CalendarField.Year] = now.Year;
                calendar._fields[(int)CalendarField.Month] = now.Month - 1;
                calendar._fields[(int)CalendarField.DayOfMonth] = now.Day;
                calendar._fields[(int)CalendarField.HourOfDay] = now.Hour;
                calendar._fields[(int)CalendarField.Minute] = now.Minute;
                calendar._fields[(int)CalendarField.Second] = now.Second;
                calendar._fields[(int)CalendarField.Millisecond] = now.Millisecond;
                return calendar;
            }
        }

        public void Set(CalendarField field, int value)
        {
            _fields[(int)field] = value;
        }

        public long TimeInMillis
        {
            get
            {
                // The calendar is lenient through DateTime arithmetic: month 13 rolls into the
                // next year. A year outside 1 to 9999 throws ArgumentOutOfRangeException, which
                // Java's Calendar does not.
                var local = new DateTime(_fields[(int)CalendarField.Year], 1, 1).AddMonths(_fields[(int)CalendarField.Month]).AddDays(_fields[(int)CalendarField.DayOfMonth] - 1).AddHours(_fields[(int)CalendarField.HourOfDay])
                    .AddMinutes(_fields[(int)CalendarField.Minute]).AddSeconds(_fields[(int)CalendarField.Second]).AddMilliseconds(_fields[(int)CalendarField.Millisecond]);
                return new DateTimeOffset(local, TimeZoneInfo.Local.GetUtcOffset(local)).ToUnixTimeMilliseconds();
            }
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // This is a plain .NET cast that throws InvalidCastException when the object's .NET
            // type is not TResult, whereas Mono.Android checks the Java-side type and can wrap the
            // same Java object in a new TResult instance.
            return (TResult)instance;
        }
    }

    /// <summary>
    /// Sets the libraries' Resource fields to the app's ids (the app's Resource class holds them as
    /// constants), as the Android build's generated code does.
    /// </summary>
    public static class ResourceIdManager
    {
        private static bool _updated;

        public static void UpdateIdValues()
        {
            if (_updated)
            {
                return;
            }

            var designers = Android.StandIn.Phone.LoadedTypes().Where(t => t.Name == "Resource" && t.DeclaringType == null).ToList();
            var app = designers.FirstOrDefault(d => d.GetNestedTypes().Any(n => n.GetFields().Any(f => f.IsLiteral)));
            if (app == null)
            {
                return;
            }

            _updated = true;
            foreach (var kind in designers.Where(d => d != app).SelectMany(d => d.GetNestedTypes()))
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral))
                {
                    var appField = app.GetNestedType(kind.Name)?.GetField(field.Name);
                    if (appField != null)
                    {
                        field.SetValue(null, appField.GetRawConstantValue());
                    }
                }
            }
        }
    }
}
