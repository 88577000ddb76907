using WasteXApp.Models;
using WasteXApp.ViewModels.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
    /// <summary>
    /// The events of one collection day (or the collection notes), each with its waste type's
    /// name and detail.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleDetails : ContentPage
    {
        public ScheduleDetails(EventDay eventDay)
        {
            InitializeComponent();

            var date = eventDay.Date;
            Title = eventDay.IsSpecial
                ? "Hinweise zur Abfuhr"
                : $"{DateTime2DayNameConverter.DayNames[(int)date.DayOfWeek]}, {date.Day}. {DateTime2MonthNameConverter.MonthNames[date.Month - 1]} {date.Year}";
            listView.ItemsSource = eventDay.Events;
        }
    }
}
