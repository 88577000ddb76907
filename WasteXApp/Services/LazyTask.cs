using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace WasteXApp.Services
{
    /// <summary>
    /// A task that starts on its first await and then keeps its result for every later await. It
    /// runs off the UI thread, so a caller that blocks on it there (WasteTypesSelectionPage) cannot
    /// wait on itself.
    /// </summary>
    public class LazyTask<T>
    {
        readonly Lazy<Task<T>> _task;

        public LazyTask(Func<Task<T>> start)
        {
            _task = new Lazy<Task<T>>(() => Task.Run(start));
        }

        public bool IsStarted => _task.IsValueCreated;

        public TaskAwaiter<T> GetAwaiter() => _task.Value.GetAwaiter();
    }
}
