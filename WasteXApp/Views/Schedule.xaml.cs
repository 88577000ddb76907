/*
 * A Xamarin.Forms page that lists the view model's event days, loading them on first appearance
 * and dropping past days on later ones. As each row appears it sends a "LoadEvents" message
 * carrying that row's EventDay; tapping a row pushes its details page.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WasteXApp.ViewModels;
using WasteXApp.Models;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Schedule : ContentPage
    {
        public ScheduleViewModel ViewModel
        {
            get => (ScheduleViewModel) BindingContext;
            set => BindingContext = value;
        }

        public Schedule(ScheduleViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;

            // Assigned once rather than bound, so later changes to NoDataMessage do not reach the
            // label.
            noDataLabel.Text = ViewModel.NoDataMessage;

            this.listView.ItemAppearing += (sender, e) =>
                {
                    MessagingCenter.Send(this, "LoadEvents", (e.Item as EventDay));
                };


            listView.ItemTapped += (object sender, ItemTappedEventArgs args) =>
            {
                if (listView.SelectedItem == null)
                    return;
               
                Navigation.PushAsync(new ScheduleDetails(listView.SelectedItem as EventDay));
                // Clearing the selection keeps the row from staying highlighted when the user
                // navigates back.
                listView.SelectedItem = null;
            };
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Skipping while busy avoids starting a second load on top of one in progress.
            if (ViewModel == null || ViewModel.IsBusy)
               return;


            // Only the first day is checked for staleness; when it is older than today, the list
            // is rebuilt keeping today, later days and any IsSpecial day whatever its date.
            if (ViewModel.EventDays.Count <= 0)
                ViewModel.LoadItemsCommand.Execute(null);
            else if (ViewModel.EventDays.First().Date.Date < DateTime.Now.Date)
            {
                // Remove old entries
                ViewModel.EventDays = new System.Collections.ObjectModel.ObservableCollection<EventDay>(ViewModel.EventDays.Where(x => x.Date.Date >= DateTime.Now.Date || x.IsSpecial));
            }
        }
    }
}
