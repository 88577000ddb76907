// Stands in for Xamarin.Forms.Platform.Android's renderers that the app subclasses: the AppCompat
// TabbedPageRenderer (a view pager and a TabLayout kept in step with the page's tabs) and the
// TextCellRenderer (a row of text views), plus ElementChangedEventArgs.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Content;
using AView = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using Android.Widget;
using Google.Android.Material.Tabs;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    public class TextCellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        /// <summary>
        /// The row: the cell's text and, when set, its detail.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var cell = (TextCell)item;
            var view = convertView as ViewGroup ?? new ViewGroup(context);
            view.RemoveAllViews();
            view.AddView(new TextView(context) { Text = cell.Text });
            if (!string.IsNullOrEmpty(cell.Detail))
                view.AddView(new TextView(context) { Text = cell.Detail });
            return view;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : ViewGroup, IRegisterable
    {
        readonly TabLayout _tabLayout;

        public TabbedPageRenderer(Context context) : base(context)
        {
            // The first child stands in for the view pager but stays empty, because no page views
            // are put into it. The real renderer shows each tab's page inside its pager.
            AddView(new ViewGroup(context));
            AddView(_tabLayout = new TabLayout(context));
        }

        public TabbedPage Element { get; private set; }

        public ViewGroup ViewGroup => this;

        internal TabLayout TabLayout => _tabLayout;

        public void SetElement(TabbedPage element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TabbedPage>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            if (e.OldElement != null)
            {
                ((INotifyCollectionChanged)e.OldElement.Children).CollectionChanged -= OnChildrenChanged;
                e.OldElement.PropertyChanging -= OnElementPropertyChanging;
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            if (e.NewElement != null)
            {
                ((INotifyCollectionChanged)e.NewElement.Children).CollectionChanged += OnChildrenChanged;
                e.NewElement.PropertyChanging += OnElementPropertyChanging;
                e.NewElement.PropertyChanged += OnElementPropertyChanged;
                SetTabs();
            }
        }

        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e) => SetTabs();

        /// <summary>
        /// Switching tabs while the tabbed page is on top hides the old tab's page and shows the new.
        /// </summary>
        bool IsShown => !(Element.Parent is NavigationPage navigationPage) || navigationPage.CurrentPage == Element;

        void OnElementPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && IsShown)
                Element.CurrentPage?.SendDisappearing();
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && IsShown)
                Element.CurrentPage?.SendAppearing();
        }

        void SetTabs()
        {
            _tabLayout.RemoveAllTabs();
            foreach (var page in Element.Children)
            {
                // Tabs get no text or icon in this stub, while the real renderer shows each page's
                // title on its tab. Screen reads the tab titles from the page's children instead.
                _tabLayout.AddTab(_tabLayout.NewTab());
                FormsAppCompatActivity.EnablePlatform(page);
            }
        }

        /// <summary>
        /// What a tap on a tab does.
        /// </summary>
        internal void OnTabSelected(int position) => Element.CurrentPage = Element.Children[position];
    }
}
