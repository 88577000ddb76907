// Stands in for the Android widgets the Forms renderers build (android.view.View/ViewGroup,
// android.widget.TextView) and Material's TabLayout: a view tree without drawing.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;

        /// <summary>
        /// Android throws when the child already has a parent, but this stub adds any view, even
        /// one another group holds.
        /// </summary>
        public void AddView(View child) => _children.Add(child);

        public void RemoveAllViews() => _children.Clear();
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : global::Android.Views.ViewGroup
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;

        readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context)
        {
        }

        public int TabMode { get; set; } = ModeFixed;

        public int TabCount => _tabs.Count;

        public Tab NewTab() => new Tab();

        public void AddTab(Tab tab) => _tabs.Add(tab);

        public void RemoveAllTabs() => _tabs.Clear();

        public class Tab
        {
        }
    }
}
