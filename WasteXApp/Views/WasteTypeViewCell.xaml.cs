/*
 * Fills a list cell with an Event's waste type icon, name and optional detail text each time its
 * binding context changes. The waste type list and the icon map are loaded once from the
 * repository into static fields that every cell shares, so only the first bound cell waits on
 * those loads.
 */
using System.Collections.Generic;
using WasteXApp.Models;
using WasteXApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WasteXApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteTypeViewCell : ViewCell
    {
        public WasteTypeViewCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Icon map keyed by waste type ID, shared by all cells.
        /// </summary>
        private static Dictionary<int, ImageSource> wasteTypesImageSource;
        private static List<WasteType> wasteTypes;

        /// <summary>
        /// A context that is not an Event leaves the controls unchanged.
        /// </summary>
        protected async override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var evt = BindingContext as WasteXApp.Models.Event;
            if (evt != null)
            {
                if (wasteTypes == null)
                {
                    // Only wasteTypes, which is set last, is null-checked, so both collections load
                    // together here, and the map is set whenever wasteTypes is.
                    wasteTypesImageSource = await App.UnitOfWork.WasteTypesRepo.WasteTypesImageSource;
                    wasteTypes = await App.UnitOfWork.WasteTypesRepo.WasteTypes;
                }

                ImageSource imageSource;
                // With no icon for the ID, the icon keeps its current source and size.
                if (wasteTypesImageSource.TryGetValue(evt.WasteTypeID, out imageSource))
                {
                    var deviceInformation = App.Instance.DeviceInformation;
                    Icon.Source = imageSource;
                    // The base size is 32 units, scaled by the device factor, so a factor of 2
                    // gives 64.
                    Icon.WidthRequest = 32 * deviceInformation.ScreenScaledDensityFactor;
                    Icon.HeightRequest = 32 * deviceInformation.ScreenScaledDensityFactor;
                    Icon.Aspect = Aspect.AspectFit;
                }
                // Find yields null for an unknown ID, so the fallback name is shown.
                Name.Text = wasteTypes.Find(x => x.WasteTypeID.Equals(evt.WasteTypeID))?.Name ?? "Unbekannte Abfallart";

                if (string.IsNullOrWhiteSpace(evt.Detail))
                    Detail.IsVisible = false;
                else
                {
                    Detail.Text = evt.Detail;
                    // Detail longer than 100 characters or spanning several lines gets a bottom
                    // margin of 20.
                    if (Detail.Text.Length > 100 || Detail.Text.Contains(System.Environment.NewLine))
                    {
                        Detail.Margin = new Thickness(0, 0, 0, 20);
                    }
                    // When detail is shown, the icon is aligned to the top.
                    Icon.VerticalOptions = LayoutOptions.Start;
                }
            }
        }
    }
}
