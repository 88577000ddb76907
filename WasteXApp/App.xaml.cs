/*
 * Acts as the application object. It lazily creates shared services and view models, builds the
 * main navigation page with a theme that follows the device's UI mode, and starts background work
 * on start and resume. That work prefetches a tour schedule into the persisted Properties,
 * refreshes server ids and checks for an app update. The update check asks the platform
 * IApplication first, then a web API that may return a download URI, and Update falls back to
 * opening that URI. PrepareUpgrade and ResetUpgradePreparation share the _isPreparingUpgrade flag,
 * so neither starts while the other is running.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using WasteXApp.Extensions;
using WasteXApp.Helper;
using WasteXApp.Services;
using WasteXApp.ViewModels;
using WasteXApp.Views;
using WasteXApp.Themes;
using Xamarin.Forms;

namespace WasteXApp
{
    public partial class App : Application, IApplication
    {
        #region Fields

        /// <summary>
        /// These static fields outlive any single App instance; the lazy properties below create
        /// each one on first access.
        /// </summary>
        static UnitOfWork _unitOfWork;
        static NewsViewModel _newsViewModel;
        static ReminderService _reminderService;
        static ILog _log;
        static AppEvents _appEvents;

        HomeViewModel _homeViewModel;
        GlobalActions _globalActions;
        AppLocalStorage _localStorage;
        IDeviceInformation _deviceInformation;
        IAppInformation _appInformation;
        IUiInterface _uiInterface;
        ICustomer _customer;
        Guid _sessionId;
        HttpClient _httpClient;

        readonly IApplication _application;
        ThemeMode _themeMode;
        string _updateUri;
        bool _isPreparingUpgrade;

        #endregion

        #region Properties

        public static UnitOfWork UnitOfWork => _unitOfWork ?? (_unitOfWork = new UnitOfWork());
        public static ScheduleViewModel ScheduleViewModel { get; set; }
        public static NewsViewModel NewsViewModel => _newsViewModel ?? (_newsViewModel = new NewsViewModel());
        public static ReminderService ReminderService => _reminderService ?? (_reminderService = new ReminderService());
        /// <summary>
        /// When no ILog is registered, Log falls back to a NullLog, so the property itself never
        /// returns null.
        /// </summary>
        public static ILog Log => _log ?? (_log = DependencyService.Get<ILog>() ?? new NullLog());
        public static AppEvents AppEvents => _appEvents ?? (_appEvents = new AppEvents());
        /// <summary>
        /// Casts Application.Current, so this throws InvalidCastException if the current
        /// application is not an App.
        /// </summary>
        public static App Instance => (App)Application.Current;
        public HomeViewModel HomeViewModel => _homeViewModel ?? (_homeViewModel = new HomeViewModel());

        public INavigation Navigation { get; set; }
        public GlobalActions GlobalActions => _globalActions ?? (_globalActions = new GlobalActions());
        public AppLocalStorage LocalStorage => _localStorage ?? (_localStorage = new AppLocalStorage());
        /// <summary>
        /// These properties cache whatever DependencyService.Get returns; a null result is not
        /// cached, so Get is tried again on the next read.
        /// </summary>
        public IDeviceInformation DeviceInformation => _deviceInformation ?? (_deviceInformation = DependencyService.Get<IDeviceInformation>());
        public IAppInformation AppInformation => _appInformation ?? (_appInformation = DependencyService.Get<IAppInformation>());
        public IUiInterface UiInterface => _uiInterface ?? (_uiInterface = DependencyService.Get<IUiInterface>());
        public ICustomer Customer => _customer ?? (_customer = DependencyService.Get<ICustomer>());

        /// <summary>
        /// The id is generated on the first read and then stays the same for the lifetime of this
        /// App instance.
        /// </summary>
        public Guid SessionId => _sessionId == Guid.Empty ? _sessionId = Guid.NewGuid() : _sessionId;

        public HttpClient HttpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    // The client is built once and reused. Its handler goes through
                    // SetupTrustedCertificateHandling, the user agent is replaced by a single
                    // product token with the app version, and requests time out after 30 seconds.
                    _httpClient = new HttpClient(LetsEncryptRootCertificates.SetupTrustedCertificateHandling(new HttpClientHandler()));
                    _httpClient.DefaultRequestHeaders.UserAgent.Clear();
                    _httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("Abfall-App", AppInformation.Version));
                    _httpClient.Timeout = TimeSpan.FromSeconds(30);
                }
                return _httpClient;
            }
        }

        public ThemeMode ThemeMode
        {
            get { return _themeMode; }
            set
            {
                // Assigning the current value does nothing and raises no event; SetThemeMode has
                // no such check, so internal calls always rebuild the theme.
                if (_themeMode == value) return;
                SetThemeMode(value);
            }
        }

        public event EventHandler ThemeModeChanged;

        #endregion

        #region Constructors

        public App()
        {
            InitializeComponent();
            RegisterServices();
            // _application is what Close, the update methods and OpenSettings delegate to.
            _application = DependencyService.Get<IApplication>();
        }

        static void RegisterServices()
        {
            DependencyService.Register<IAppLocalStorage, AppLocalStorage>();
        }

        #endregion

        #region Methods

        public void InitializeMainPage()
        {
            // The theme is applied before the pages are created, so the TitleBarColor dynamic
            // resource resolves against the chosen theme's dictionary.
            SetupThemeMode();
            Initialize();

            var contentPage = new Main(AppSettings.GetString("AppName"));
            var navigationPage = new NavigationPage(contentPage);
            // SetDynamicResource binds to the key rather than to a value, so replacing
            // Application.Current.Resources later recolours both bars without rebuilding the
            // pages.
            navigationPage.SetDynamicResource(NavigationPage.BarBackgroundColorProperty, "TitleBarColor");
            contentPage.SetDynamicResource(NavigationPage.BarBackgroundColorProperty, "TitleBarColor");
            MainPage = navigationPage;
        }

        void Initialize()
        {
            // Pending app updates are applied before the reminders are restored from the resulting
            // data.
            AppUpdate.ApplyAll();

            ReminderService.RestoreAllReminders(forceUpdate: true);
        }

        void SetupThemeMode()
        {
            SetCurrentThemeMode();
            // Each call adds a new handler, so calling InitializeMainPage more than once
            // subscribes more than once.
            UiInterface.CurrentThemeModeChanged += (sender, args) => SetCurrentThemeMode();
        }

        void SetCurrentThemeMode()
        {
            SetThemeMode(UiInterface.CurrentThemeMode);
        }

        void SetThemeMode(ThemeMode value)
        {
            _themeMode = value;
            // A fresh dictionary is created on every switch; the cast gives the conditional
            // expression a common type.
            var theme = _themeMode == ThemeMode.Dark ? (ResourceDictionary)new DarkTheme() : new LightTheme();

            // The theme must define TitleBarColor as an OnPlatform<Color> with an Android entry.
            // Only that Android value is overwritten with the customer's primary colour; other
            // platforms keep the theme's value.
            var titleColor = (theme["TitleBarColor"] as OnPlatform<Color>).Platforms.First(p => p.Platform.Contains(Device.Android));
            titleColor.Value = Customer.PrimaryColor;

            // The whole resource dictionary is replaced and then subscribers are notified.
            Application.Current.Resources = theme;
            OnThemeModeChanged();
        }

        protected override async void OnStart()
        {
            DependencyService.Get<IDeviceInformation>();

            // The two tasks are started without being awaited and run alongside the update check;
            // only CheckForUpdatesAsync is awaited, and it catches its own exceptions.
            PrepareUpgrade().FireAndForgetSafeAsync();
            UpdateIdsAsync().FireAndForgetSafeAsync();
            await CheckForUpdatesAsync();
        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            // Unlike OnStart, this raises the resume event and restores the reminders before
            // starting the same background work.
            AppEvents.OnAppResume();
            ReminderService.RestoreAllReminders(forceUpdate: true);

            PrepareUpgrade().FireAndForgetSafeAsync();
            UpdateIdsAsync().FireAndForgetSafeAsync();
            await CheckForUpdatesAsync();
        }

        public void Close()
        {
            _application.Close();
        }

        public async Task CheckForUpdatesAsync()
        {
            try
            {
                if (await IsUpdateAvailable())
                {
                    // result is true when the accept button ("Installieren") is tapped; "Später"
                    // leaves the update for the next start or resume.
                    var result = await MainPage.DisplayAlert("Update verfügbar", "Es steht ein Update zur Installation bereit.", "Installieren", "Später");
                    if (result) await Update();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        public async Task<bool> IsUpdateAvailable()
        {
            try
            {
                // When the platform reports an update, _updateUri is cleared so that Update does
                // not open a link left over from an earlier check.
                if (await _application.IsUpdateAvailable())
                {
                    _updateUri = null;
                    return true;
                }

                var webApi = new WebApiClient();
                // Example: version "1.2.0" on Android requests App/CheckUpdate/1.2.0/android
                // relative to WebApiBaseUri.
                var version = AppInformation.Version.ToLowerInvariant();
                var platform = Device.RuntimePlatform.ToLowerInvariant();
                var uri = new Uri(AppSettings.WebApiBaseUri, $"App/CheckUpdate/{version}/{platform}");
                var result = await webApi.GetItem<string>(uri);

                // An empty answer from the server means that no update is available.
                _updateUri = result.NullIfEmpty();
                return !String.IsNullOrEmpty(_updateUri);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return false;
            }
        }

        public async Task<bool?> Update()
        {
            try
            {
                var result = await _application.Update();
                // result is a nullable bool. The stored URI is opened when the platform update
                // returned false or null, and the platform result is returned even then.
                if (result != true && _updateUri != null)
                    Device.OpenUri(new Uri(_updateUri));
                return result;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return null;
            }
        }

        public async Task PrepareUpgrade()
        {
            var addressNodeId = UserSettings.SelectedAddress.Id;
            // A selected address is required, because the schedule is fetched per address node.
            if (addressNodeId <= 0) return; // invalid node id

            // The work is skipped when a schedule is already stored for the current node;
            // selecting another address triggers a refetch. The unboxing cast matches the int
            // stored below.
            if (Properties.ContainsKey("AppUpgrade_TourSchedule")
                && Properties.TryGetValue("AppUpgrade_AddressDirectoryNodeId", out var nodeIdObject)
                && (int)nodeIdObject == addressNodeId)
                return;  // nothing to do

            // This prevents overlapping fetches when start or resume fire again while an earlier
            // call is still awaiting the server.
            if (_isPreparingUpgrade) return;

            _isPreparingUpgrade = true;
            try
            {
                // Example: a density of 2.0 gives 64, and 2.75 gives 88 because the cast
                // truncates.
                var iconSize = (int)(32 * DeviceInformation.ScreenDensity);
                var uri = new Uri(AppSettings.GetWasteAppApiBaseUri("2.0"), $"AddressDirectory/{addressNodeId}/TourSchedule?iconSize={iconSize}");
                var webApi = new WebApiClient();
                var result = await webApi.GetString(uri);
                // Only a non-empty response that parses as a JSON object replaces the stored
                // values; anything else leaves the previous entries untouched.
                if (!String.IsNullOrEmpty(result) && IsValidJsonObject(result))
                {
                    Properties["AppUpgrade_TourSchedule"] = result;
                    Properties["AppUpgrade_AddressDirectoryNodeId"] = addressNodeId;
                    Properties["AppUpgrade_DateTime"] = DateTime.UtcNow;
                    await SavePropertiesAsync();

                    try { Analytics.TrackEvent("PrepareUpgrade: Succeeded"); }
                    catch { /* ignore error if AppCenter is not running */ }
                }
            }
            catch (Exception exception)
            {
                // Failures are only reported; the finally block always clears the flag so that
                // later calls can retry.
                try { Crashes.TrackError(exception); }
                catch { /* ignore error if AppCenter is not running */ }

                try { Analytics.TrackEvent("PrepareUpgrade: Failed"); }
                catch { /* ignore error if AppCenter is not running */ }
            }
            finally
            {
                _isPreparingUpgrade = false;
            }
        }

        /// <summary>
        /// The server's new ids for the stored address and waste types; a change is an update.
        /// </summary>
        async Task UpdateIdsAsync()
        {
            // OnUpdateOccurred is raised only when UpdateAll reports true.
            if (await UpdateService.UpdateAll())
                AppEvents.OnUpdateOccurred();
        }

        public async Task ResetUpgradePreparation()
        {
            if (_isPreparingUpgrade) // don't clear properties if prepare upgrade is running
                return;

            // Setting the flag makes a PrepareUpgrade started during the removal return early
            // instead of writing half-cleared properties.
            _isPreparingUpgrade = true;
            try
            {
                Properties.Remove("AppUpgrade_TourSchedule");
                Properties.Remove("AppUpgrade_AddressDirectoryNodeId");
                Properties.Remove("AppUpgrade_DateTime");
                await SavePropertiesAsync();
            }
            catch (Exception exception)
            {
                try { Crashes.TrackError(exception); }
                catch { /* ignore error if AppCenter is not running */ }
            }
            finally
            {
                _isPreparingUpgrade = false;
            }
        }

        public static bool IsValidJsonObject(string json)
        {
            try
            {
                // JObject.Parse throws for anything that is not a JSON object, so for example
                // "[1,2]" or "abc" yields false.
                _ = JObject.Parse(json);
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected virtual void OnThemeModeChanged()
        {
            ThemeModeChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OpenSettings()
        {
            _application.OpenSettings();
        }

        public virtual Task<bool> DisplayAlert(string title, string message, string accept = null, string cancel = null, FlowDirection flowDirection = FlowDirection.MatchParent)
        {
            // Overload support: DisplayAlert(title, message, cancel) => DisplayAlert(title, message, null, cancel)
            if (cancel == null)
            {
                // Example: DisplayAlert(t, m) shows a single "OK" button, and DisplayAlert(t, m,
                // "Schließen") moves "Schließen" to cancel and shows a single button.
                if (accept == null) cancel = "OK";
                else { cancel = accept; accept = null; }
            }

            if (MainPage != null)
                return MainPage.DisplayAlert(title, message, accept, cancel, flowDirection);

            // Without a MainPage no alert is shown, and the result reads as declined.
            return Task.FromResult(false);
        }

        #endregion
    }
}
