/*
 * Each action pushes a page on App.Instance.Navigation, or opens the app settings, and returns the
 * push task so callers can await the navigation.
 */
using System.Threading.Tasks;
using WasteXApp.Models;
using WasteXApp.Views;

namespace WasteXApp.Services
{
    /// <summary>
    /// The navigation shared by Home and Schedule, on the main navigation stack.
    /// </summary>
    public class GlobalActions
    {
        public Task SelectAddress()
        {
            return App.Instance.Navigation.PushAsync(new Addresses(null));
        }

        public async Task FilterView()
        {
            // The waste types are awaited before the push, so the page gets the loaded list; if
            // nothing loaded them yet, this await starts the single request.
            var wasteTypes = await App.UnitOfWork.WasteTypesRepo.WasteTypes;
            await App.Instance.Navigation.PushAsync(new WasteTypesSelectionPage<WasteType>(wasteTypes));
        }

        public Task Remind()
        {
            return App.Instance.Navigation.PushAsync(new ReminderSettings());
        }

        public void OpenAppSettings()
        {
            App.Instance.OpenSettings();
        }
    }
}
