/*
 * Registers this renderer for every Xamarin.Forms TextCell on Android. Its cell override only
 * passes the call to the base TextCellRenderer, so cells look the same as the default.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportCell(typeof(Xamarin.Forms.TextCell), typeof(AndroidClassLibrary.CustomRenderers.AndroidTextCellRenderer))]

namespace AndroidClassLibrary.CustomRenderers
{
    public class AndroidTextCellRenderer : TextCellRenderer
    {
        protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
        {
            return base.GetCellCore(item, convertView, parent, context);
        }
    }
}
