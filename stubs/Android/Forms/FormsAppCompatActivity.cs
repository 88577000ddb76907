// Stands in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: loads the Forms app,
// shows its MainPage through the registered renderers and drives the app's lifecycle.
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.StandIn;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        readonly ConditionalWeakTable<TabbedPage, TabbedPageRenderer> _renderers = new ConditionalWeakTable<TabbedPage, TabbedPageRenderer>();
        Page _shownPage;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        internal Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            Screen.Activity?.Unload();
            Screen.Activity = this;
            Application = application;
            Application.SetCurrentApplication(application);
            // Alerts go to the Screen here, while the real activity shows them as Android dialogs.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => Screen.ShowAlert(arguments));
            application.PropertyChanged += OnApplicationPropertyChanged;
            ShowMainPage();
            // The activity starts after OnCreate returns.
            MainThread.Post(application.SendStart);
        }

        void Unload()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Application.PropertyChanged -= OnApplicationPropertyChanged;
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                ShowMainPage();
        }

        void ShowMainPage()
        {
            if (Application.MainPage == _shownPage)
                return;
            _shownPage?.SendDisappearing();
            if (_shownPage is NavigationPage oldNavigationPage)
                Listen(oldNavigationPage, false);
            _shownPage = Application.MainPage;
            if (_shownPage is NavigationPage navigationPage)
                Listen(navigationPage, true);
            Show(_shownPage);
        }

        void Listen(NavigationPage page, bool listen)
        {
            if (listen)
            {
                page.Pushed += OnPushed;
                page.Popped += OnPopped;
                page.PoppedToRoot += OnPoppedToRoot;
            }
            else
            {
                page.Pushed -= OnPushed;
                page.Popped -= OnPopped;
                page.PoppedToRoot -= OnPoppedToRoot;
            }
        }

        /// <summary>
        /// The page a push covers disappears, the pushed one appears.
        /// </summary>
        void OnPushed(object sender, NavigationEventArgs e)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            stack[stack.Count - 2].SendDisappearing();
            Show(e.Page);
        }

        void OnPopped(object sender, NavigationEventArgs e)
        {
            e.Page.SendDisappearing();
            Show(((NavigationPage)sender).CurrentPage);
        }

        void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                page.SendDisappearing();
            Show(e.Page);
        }

        void Show(Page page)
        {
            if (page == null)
                return;
            // Only a tabbed page, alone or as a navigation page's current page, gets a renderer
            // here, whereas the real activity renders every page.
            if (((page as NavigationPage)?.CurrentPage ?? page) is TabbedPage tabbedPage)
                GetRenderer(tabbedPage);
            EnablePlatform(page);
            page.SendAppearing();
        }

        /// <summary>
        /// Pages with a renderer take alerts and busy signals at once instead of keeping them.
        /// </summary>
        internal static void EnablePlatform(Page page)
        {
            page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                EnablePlatform(child);
        }

        /// <summary>
        /// The renderer registered for the tabbed page, created on its first showing with this
        /// activity as its context.
        /// </summary>
        internal TabbedPageRenderer GetRenderer(TabbedPage page)
        {
            if (!_renderers.TryGetValue(page, out var renderer))
            {
                renderer = Registrar.Registered.GetHandlerForObject<TabbedPageRenderer>(page, this);
                _renderers.Add(page, renderer);
                renderer.SetElement(page);
            }
            return renderer;
        }
    }
}
