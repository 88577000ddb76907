/*
 * Fetches the tour schedule of one address, keeps the days from today on plus any notes, and moves
 * them into EventDays 20 rows per call of AddNextRows. ShowRows rebuilds the row list from the
 * cached days when the waste type selection changes. AddNextRows appends the next page when the
 * Schedule page reports its last shown row. _days stays null until a load has got a schedule, and
 * this tells a selection change whether to load or only refilter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WasteXApp.Helper;
using WasteXApp.Models;
using WasteXApp.Views;
using Xamarin.Forms;

namespace WasteXApp.ViewModels
{
    /// <summary>
    /// The coming collection days of one address, filtered by the selected waste types and shown
    /// a page of rows at a time.
    /// </summary>
    public class ScheduleViewModel : BaseViewModel
    {
        const int PageSize = 20;

        readonly AddressNode _address;
        ObservableCollection<EventDay> _eventDays = new ObservableCollection<EventDay>();
        List<EventDay> _days;
        List<Event> _notes;
        /// <summary>
        /// All rows of the current filter, notes row first; EventDays holds only the first
        /// _shownRows of them.
        /// </summary>
        List<EventDay> _rows = new List<EventDay>();
        int _shownRows;
        bool _noData;
        bool _isNewYearAvailable;

        public ScheduleViewModel(AddressNode address)
        {
            _address = address;
            Title = "Termine";
            NoDataMessage = "Es sind keine Entsorgungstermine verfügbar.";

            LoadItemsCommand = new Command(async () => await LoadItemsAsync());
            FilterViewCommand = new Command(async () => await App.Instance.GlobalActions.FilterView());
            RemindCommand = new Command(async () => await App.Instance.GlobalActions.Remind());
            SelectAddressCommand = new Command(async () => await App.Instance.GlobalActions.SelectAddress());

            // The last row in view asks for the next page; only rows of this view model's page count.
            MessagingCenter.Subscribe<Schedule, EventDay>(this, "LoadEvents", (page, eventDay) =>
            {
                if (page.ViewModel == this && eventDay != null && eventDay == EventDays.LastOrDefault())
                    AddNextRows();
            });
            MessagingCenter.Subscribe<WasteTypesSelectionPage<WasteType>>(this, "WasteTypesSelectionChanged", page =>
            {
                // Every ScheduleViewModel subscribes, so only the one App.ScheduleViewModel points
                // to reacts.
                if (App.ScheduleViewModel != this)
                    return;
                // With no schedule yet, for instance after a failed load, it is fetched; otherwise
                // the cached days are refiltered without a network call.
                if (_days == null)
                    LoadItemsCommand.Execute(null);
                else
                    ShowRows();
            });
        }

        public ObservableCollection<EventDay> EventDays
        {
            get => _eventDays;
            set => SetProperty(ref _eventDays, value);
        }

        public bool NoData
        {
            get => _noData;
            set => SetProperty(ref _noData, value);
        }

        public string NoDataMessage { get; }

        public bool IsNewYearAvailable
        {
            get => _isNewYearAvailable;
            set => SetProperty(ref _isNewYearAvailable, value);
        }

        public ICommand LoadItemsCommand { get; }
        public ICommand FilterViewCommand { get; }
        public ICommand RemindCommand { get; }
        public ICommand SelectAddressCommand { get; }

        async Task LoadItemsAsync()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            HasError = false;
            try
            {
                // Icon size in pixels is 32 units times the screen density, so a density of 2.75
                // asks for 88-pixel icons.
                var iconSize = (int)(32 * App.Instance.DeviceInformation.ScreenDensity);
                var tourSchedule = await App.UnitOfWork.AddressNodesWebRepo.GetTourScheduleAsync(_address.Id, iconSize);
                // Only the dates are compared, so today's collection stays listed whatever the
                // time of day.
                _days = tourSchedule.EventDays.Where(x => x.Date.Date >= DateTime.Now.Date).ToList();
                // Notes may come back null, and an empty list spares ShowRows a null check.
                _notes = tourSchedule.Notes ?? new List<Event>();
                IsNewYearAvailable = tourSchedule.IsNewYearAvailable;
                ShowRows();
            }
            catch (Exception exception)
            {
                App.Log.Error(exception.ToString());
                EventDays.Clear();
                NoData = false;
                HasError = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds the rows: the notes first, then the days that carry a selected waste type
        /// ("SelectedWasteTypes"; none stored means all).
        /// </summary>
        void ShowRows()
        {
            var selected = UserSettings.SelectedWasteTypeIDs;
            // A day stays if any one of its events has a selected waste type ID.
            var days = _days.Where(x => selected == null || x.Events.Any(e => selected.Contains(e.WasteTypeID))).ToList();
            _rows = new List<EventDay>();
            if (_notes.Any())
                _rows.Add(new EventDay { Date = DateTime.MinValue, Events = new ObservableCollection<Event>(_notes) });
            _rows.AddRange(days);

            _shownRows = 0;
            EventDays.Clear();
            AddNextRows();
            // Counts the filtered days only, so notes alone still raise NoData.
            NoData = days.Count == 0;
        }

        void AddNextRows()
        {
            foreach (var row in _rows.Skip(_shownRows).Take(PageSize))
                EventDays.Add(row);
            // Clamped to the row count: with 45 rows the calls end at 20, 40 and 45, and a further
            // call adds nothing and leaves 45.
            _shownRows = Math.Min(_rows.Count, _shownRows + PageSize);
        }
    }
}
