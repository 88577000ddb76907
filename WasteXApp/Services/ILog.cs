/*
 * Four-level logging sink taking plain message strings.
 */
namespace WasteXApp.Services
{
    public interface ILog
    {
        void Debug(string message);
        void Information(string message);
        void Warning(string message);
        void Error(string message);
    }
}
