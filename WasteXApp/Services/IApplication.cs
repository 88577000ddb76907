/*
 * Platform actions to close the app, open settings and update it.
 */
using System.Threading.Tasks;

namespace WasteXApp.Services
{
    public interface IApplication
    {
        void Close();
        void OpenSettings();
        Task<bool> IsUpdateAvailable();
        Task<bool?> Update();
    }
}
