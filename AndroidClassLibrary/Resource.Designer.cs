#pragma warning disable 1591

namespace AndroidClassLibrary
{
    /// <summary>
    /// The library's resource ids (Resources/layout); the app's ids replace them at start
    /// (ResourceIdManager.UpdateIdValues), as the Android build arranges.
    /// </summary>
    public partial class Resource
    {
        public partial class Layout
        {
            // aapt resource value: 0x7F030000
            public static int Tabbar = 2130903040;
            // aapt resource value: 0x7F030001
            public static int Toolbar = 2130903041;
        }
    }
}
#pragma warning restore 1591
