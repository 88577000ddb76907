using System;
using System.Threading.Tasks;

namespace WasteXApp.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Runs the task without awaiting it; an exception goes to onException instead of being lost.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task, Action<Exception> onException = null)
        {
            try
            {
                await task;
            }
            catch (Exception exception)
            {
                onException?.Invoke(exception);
            }
        }
    }

    public static class StringExtensions
    {
        public static string NullIfEmpty(this string value) => string.IsNullOrEmpty(value) ? null : value;
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Follows next from start until predicate holds; null when the chain ends first.
        /// </summary>
        public static T FollowUntil<T>(this T start, Func<T, T> next, Func<T, bool> predicate) where T : class
        {
            for (var current = start; current != null; current = next(current))
            {
                if (predicate(current))
                    return current;
            }
            return null;
        }
    }
}
