/*
 * Writes each log message to the console, prefixed with its level, so Warning("x") prints
 * "[Warning]: x".
 */
using System;

namespace WasteXApp.Services
{
    public class DefaultLog : ILog
    {
        public void Debug(string message)
        {
            Console.WriteLine($"[Debug]: {message}");
        }

        public void Information(string message)
        {
            Console.WriteLine($"[Information]: {message}");
        }

        public void Warning(string message)
        {
            Console.WriteLine($"[Warning]: {message}");
        }

        public void Error(string message)
        {
            Console.WriteLine($"[Error]: {message}");
        }
    }
}
