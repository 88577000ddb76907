/*
 * Wraps the AndroidX activity-result API in a .NET Task. The constructor registers a contract with
 * the main activity, and Launch starts the request and awaits the callback that completes the
 * task. If the main activity is not an IActivityResultCaller, registration is skipped and Launch
 * throws, so an instance must be built while the main activity is set.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;

namespace AndroidClassLibrary.Helper
{
    public class ActivityResult<TResult> where TResult : class
    {
        private readonly ActivityResultLauncher _activityResultLauncher;
        private readonly ActivityResultCallback _activityResultCallback;

        public ActivityResult(ActivityResultContract contract)
        {
            if (!(AndroidAppConfig.Instance.MainActivity is IActivityResultCaller activityResultCaller))
                return;
            
            _activityResultCallback = new ActivityResultCallback();
            _activityResultLauncher = activityResultCaller.RegisterForActivityResult(contract, _activityResultCallback);
        }

        public async Task<TResult> Launch(Java.Lang.Object input)
        {
            EnsureInitialized();
            // The task is taken before launching, so a result that arrives at once still finds a
            // pending completion source.
            var resultTask = _activityResultCallback.GetTask();
            _activityResultLauncher.Launch(input);
            return await resultTask;
        }

        private void EnsureInitialized()
        {
            if (_activityResultLauncher is null)
            {
                throw new InvalidOperationException("The prerequisites to setup an ActivityResultLauncher have not been met.");
            }
        }

        class ActivityResultCallback : Java.Lang.Object, IActivityResultCallback
        {
            TaskCompletionSource<TResult> _tcs;

            public Task<TResult> GetTask()
            {
                // A new source is made only when none exists or the last one has finished, so a
                // second Launch before the first result shares the same pending task.
                if (_tcs?.Task.IsCompleted ?? true)
                {
                    _tcs = new TaskCompletionSource<TResult>();
                }

                return _tcs.Task;
            }

            public void OnActivityResult(Java.Lang.Object result)
            {
                // A result of another type completes the task with null. Debugger.Break is called
                // when no pending task accepts the result.
                if (_tcs?.TrySetResult(result as TResult) != true)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }
    }
}
