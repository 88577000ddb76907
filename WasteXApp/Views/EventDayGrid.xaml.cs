/*
 * Code-behind for a Grid whose children are defined in compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDayGrid : Grid
    {
        public EventDayGrid()
        {
            // Builds the XAML-defined children, which are unavailable until this call runs.
            InitializeComponent();
        }
    }
}
