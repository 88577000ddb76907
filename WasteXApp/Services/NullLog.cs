/*
 * Implements ILog with methods that ignore every message, so logging through it produces no
 * output.
 */
namespace WasteXApp.Services
{
    public class NullLog : ILog
    {
        public void Debug(string message)
        {
        }

        public void Information(string message)
        {
        }

        public void Warning(string message)
        {
        }

        public void Error(string message)
        {
        }
    }
}
