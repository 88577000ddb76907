/*
 * Shows one icon per distinct waste type among the events of the EventDay set as BindingContext.
 * Image sources come from a static map that every instance shares; it is loaded from the
 * repository on the first binding and reloaded whenever the app raises an update. Each rebinding
 * clears the icons, stops listening to the previous day, subscribes to the new day's event
 * collection and adds icons for its current events. Events added later get their icons through the
 * collection-changed handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WasteXApp.Models;
using WasteXApp.Services;
using System.Collections.Specialized;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteTypesStack : StackLayout
    {
        #region Variables

        /// <summary>
        /// Keyed by waste type ID and shared by every instance, so a reload replaces the icons'
        /// source for all stacks at once.
        /// </summary>
        private static Dictionary<int, ImageSource> wasteTypesImageSource;

        /// <summary>
        /// The day whose events this stack listens to.
        /// </summary>
        private EventDay eventDay;

        #endregion

        #region Constructors

        public WasteTypesStack()
        {
            InitializeComponent();
            App.AppEvents.UpdateOccurred += AppEvents_UpdateOccurred;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Being static, this handler only swaps the shared map; icons already on screen keep their
        /// old sources.
        /// </summary>
        static async void AppEvents_UpdateOccurred(object sender, EventArgs e)
        {
            wasteTypesImageSource = await App.UnitOfWork.WasteTypesRepo.WasteTypesImageSource;
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            imageIsLoadingIndicator.IsVisible = true;
            imageIsLoadingIndicator.IsRunning = true;
            // Only a binding that finds the map empty awaits the repository; later bindings reuse
            // the cached map.
            if (wasteTypesImageSource == null)
                wasteTypesImageSource = await App.UnitOfWork.WasteTypesRepo.WasteTypesImageSource;
            // The control can be rebound to another day, so old icons are removed, and the old
            // day is no longer listened to, before rebuilding.
            wrapPanel.Children.Clear();
            if (eventDay != null)
                eventDay.Events.CollectionChanged -= Events_CollectionChanged;
            // The as-cast leaves eventDay null for any other context type, so nothing stays
            // subscribed.
            eventDay = BindingContext as EventDay;
            if (BindingContext is EventDay ed)
            {
                ed.Events.CollectionChanged += Events_CollectionChanged;
                foreach (var ev in ed.Events)
                {
                    AddEventIcon(ev);
                }
                imageIsLoadingIndicator.IsRunning = false;
                imageIsLoadingIndicator.IsVisible = false;
            }
        }

        void Events_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removed, replaced or reset events leave their icons in
            // place.
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (Event ev in e.NewItems)
                {
                    AddEventIcon(ev);
                }
        }

        private void AddEventIcon(Event ev)
        {
            // ClassId carries the ID as text for duplicate checks: two events with WasteTypeID 3
            // give one icon tagged "3".
            string wasteTypeIDString = ev.WasteTypeID.ToString();
            if (wrapPanel.Children.Any(i => i.ClassId.Equals(wasteTypeIDString)))
                return;
            if (!wasteTypesImageSource.TryGetValue(ev.WasteTypeID, out var imageSource))
            {
                if (wasteTypesImageSource == null && App.UnitOfWork.WasteTypesRepo.WasteTypesImageSource.IsStarted)
                {
                    AddEventIcon(ev);
                }
                return;
            }
            IDeviceInformation deviceInformation = App.Instance.DeviceInformation;
            // The 32-unit size is multiplied by the device's scaled density factor.
            Image eventImage = new Image
            {
                ClassId = wasteTypeIDString,
                Source = imageSource,
                HeightRequest = 32 * deviceInformation.ScreenScaledDensityFactor,
                WidthRequest = 32 * deviceInformation.ScreenScaledDensityFactor,
                Aspect = Aspect.AspectFit
            };
            wrapPanel.Children.Add(eventImage);
        }

        #endregion
    }
}
