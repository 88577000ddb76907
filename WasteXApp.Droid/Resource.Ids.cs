#pragma warning disable 1591

namespace WasteXApp.Droid
{
    /// <summary>
    /// The ids aapt assigns to Resources/ and to the library's layouts (from R.java, the app's and
    /// the libraries' resources merged); the libraries' Resource fields are set to these.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            // aapt resource value: 0x7F020000
            public const int icon = 2130837504;
        }

        public partial class Layout
        {
            // aapt resource value: 0x7F030000
            public const int Tabbar = 2130903040;
            // aapt resource value: 0x7F030001
            public const int Toolbar = 2130903041;
        }

        public partial class Style
        {
            // aapt resource value: 0x7F040000
            public const int MainTheme = 2130968576;
            // aapt resource value: 0x7F040001
            public const int MainTheme_Splash = 2130968577;
        }
    }
}
#pragma warning restore 1591
