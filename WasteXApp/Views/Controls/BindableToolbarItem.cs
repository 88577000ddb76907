using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
    /// <summary>
    /// A toolbar item with a bindable IsVisible: it takes itself out of its page's ToolbarItems
    /// while hidden and puts itself back when shown.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true,
                propertyChanged: (bindable, oldValue, newValue) => Device.BeginInvokeOnMainThread(((BindableToolbarItem)bindable).UpdateVisibility));

        /// <summary>
        /// Kept, since a hidden item is no longer among the page's items. The item is moved later,
        /// on the main thread, because a new binding context reaches it while the page walks its
        /// ToolbarItems.
        /// </summary>
        Page _page;

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page page)
            {
                _page = page;
                UpdateVisibility();
            }
        }

        void UpdateVisibility()
        {
            if (_page == null)
                return;

            var items = _page.ToolbarItems;
            if (IsVisible && !items.Contains(this))
                items.Add(this);
            else if (!IsVisible && items.Contains(this))
                items.Remove(this);
        }
    }
}
