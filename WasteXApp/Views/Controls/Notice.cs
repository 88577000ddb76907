using Xamarin.Forms;

namespace WasteXApp.Views.Controls
{
    /// <summary>
    /// A full-width message in the theme's notice colour.
    /// </summary>
    public class Notice : Frame
    {
        public Notice()
        {
            HasShadow = false;
            CornerRadius = 0;
            Padding = new Thickness(16, 8);
            SetDynamicResource(BackgroundColorProperty, "NoticeBackgroundColor");
        }
    }
}
