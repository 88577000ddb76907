// Stands in for Xamarin.Forms.Platform.Android's Forms.Init and the platform services it installs
// (main thread, timers, device info, system styles, Application.Properties store, renderer registry).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TabbedPage), typeof(Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer))]
[assembly: Xamarin.Forms.ExportCell(typeof(Xamarin.Forms.TextCell), typeof(Xamarin.Forms.Platform.Android.TextCellRenderer))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Both arguments go unused in this stub, while the real Init keeps the activity as its
        /// Android context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;

            MainThread.Install();
            // Always a phone here, whereas the real Init picks tablet or phone from the screen's
            // smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !MainThread.IsMainThread;

        /// <summary>
        /// Always light here, whereas the real service follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new MainThreadTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : 16;
            }
        }

        public Color GetNamedColor(string name)
        {
            var field = typeof(Color).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return field != null ? (Color)field.GetValue(null) : Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FilesStore();

        /// <summary>
        /// Records and prints the URI, where the real service starts an Android view activity for
        /// it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Screen.OpenedUris.Add(uri);
            Console.WriteLine("[open uri] " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(t => MainThread.Post(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public void QuitApplication() => Console.WriteLine("[warning] Platform doesn't implement QuitApp");

        /// <summary>
        /// No native widgets here: the size of text is estimated from its length and font size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Placeholder ?? string.Empty;
            var fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 16;
            var width = text.Length * fontSize * 0.55;
            var lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Max(1, Math.Ceiling(width / widthConstraint));
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.2 + (view is Label ? 0 : 24)));
        }
    }

    class MainThreadTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() => _timer = new Timer(_ => MainThread.Post(() => SendSignals(-1)), null, 0, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics => global::Android.App.Application.Context.Resources.DisplayMetrics;

        public AndroidDeviceInfo()
        {
            // Orientation is read once here, while the real device info updates it when the
            // configuration changes.
            CurrentOrientation = Metrics.HeightPixels >= Metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);

        public override double ScalingFactor => Metrics.Density;
    }

    /// <summary>
    /// The platform's text styles behind Device.Styles.
    /// </summary>
    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            // Fixed font sizes here, whereas the real provider builds these styles from the
            // Android theme's text appearances.
            void Add(string key, double size) => dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 20);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 14);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    /// <summary>
    /// Keeps Application.Properties as the platform does: a DataContract binary file in the app's
    /// files folder, so ints, longs, doubles, bools, strings and DateTimes come back as they went in.
    /// </summary>
    class Deserializer : IDeserializer
    {
        const string PropertyStoreFile = "PropertyStore.forms";
        static readonly object FileLock = new object();

        static string StorePath => Path.Combine(Phone.FilesDir, PropertyStoreFile);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (FileLock)
            {
                if (!File.Exists(StorePath))
                    return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = File.OpenRead(StorePath))
                using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
                {
                    var dcs = new DataContractSerializer(typeof(Dictionary<string, object>));
                    return Task.FromResult((IDictionary<string, object>)dcs.ReadObject(reader));
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (FileLock)
            {
                using (var stream = File.Create(StorePath))
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(writer, new Dictionary<string, object>(properties));
                }
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The app's isolated storage: its files folder.
    /// </summary>
    class FilesStore : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Phone.FilesDir, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
