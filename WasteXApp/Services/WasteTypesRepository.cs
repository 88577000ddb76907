/*
 * The waste type list and the id-to-icon map are both derived from one shared lazy request, so
 * whichever is awaited first starts it and neither triggers a second fetch. Each result is kept
 * after its first await.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WasteXApp.Models;
using Xamarin.Forms;

namespace WasteXApp.Services
{
    /// <summary>
    /// The waste types and their icons, loaded with one request on first use and then kept.
    /// </summary>
    public class WasteTypesRepository
    {
        readonly LazyTask<List<WasteTypesWebRepository.WasteTypeWithIcon>> _wasteTypesWithIcons;

        public WasteTypesRepository()
        {
            WasteTypesWebRepo = new WasteTypesWebRepository();
            // Icons of 32 units in pixels, e.g. 84 at a density of 2.625.
            _wasteTypesWithIcons = new LazyTask<List<WasteTypesWebRepository.WasteTypeWithIcon>>(
                () => WasteTypesWebRepo.GetWasteTypesAsync((int)(32 * App.Instance.DeviceInformation.ScreenDensity)));
            WasteTypes = new LazyTask<List<WasteType>>(async () => (await _wasteTypesWithIcons).Cast<WasteType>().ToList());
            // ToDictionary throws if the server returns the same WasteTypeID twice.
            WasteTypesImageSource = new LazyTask<Dictionary<int, ImageSource>>(async () => (await _wasteTypesWithIcons).ToDictionary(
                w => w.WasteTypeID,
                w =>
                {
                    // The base64 is decoded once per type when the map is built; each time the
                    // image is loaded, the stream factory gives a fresh MemoryStream over the same
                    // bytes.
                    var png = Convert.FromBase64String(w.Icon);
                    return ImageSource.FromStream(() => new MemoryStream(png));
                }));
        }

        public WasteTypesWebRepository WasteTypesWebRepo { get; }

        public LazyTask<List<WasteType>> WasteTypes { get; }

        public LazyTask<Dictionary<int, ImageSource>> WasteTypesImageSource { get; }
    }
}
