// Stands in for Android's main (UI) thread and its Looper: a queue of work run on the thread that
// started the app, with a SynchronizationContext there so awaits in app code come back to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.StandIn
{
    public static class MainThread
    {
        static readonly Queue<Action> Queue = new Queue<Action>();
        static readonly AutoResetEvent Posted = new AutoResetEvent(false);
        static Thread _thread;

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>
        /// Makes the calling thread the main thread (once per process).
        /// </summary>
        public static void Install()
        {
            if (_thread == null)
                _thread = Thread.CurrentThread;
            if (IsMainThread && !(SynchronizationContext.Current is LooperContext))
                SynchronizationContext.SetSynchronizationContext(new LooperContext());
        }

        public static void Post(Action action)
        {
            lock (Queue)
                Queue.Enqueue(action);
            Posted.Set();
        }

        /// <summary>
        /// Runs the queued work on the calling (main) thread until nothing has been queued for
        /// quietMs, or for at most maxMs.
        /// </summary>
        public static void RunUntilIdle(int quietMs = 300, int maxMs = 15000)
        {
            Install();
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < maxMs)
            {
                Action action = null;
                lock (Queue)
                {
                    if (Queue.Count > 0)
                        action = Queue.Dequeue();
                }
                if (action != null)
                {
                    action();
                    quiet.Restart();
                }
                else if (quiet.ElapsedMilliseconds >= quietMs)
                    return;
                else
                    Posted.WaitOne((int)Math.Max(1, quietMs - quiet.ElapsedMilliseconds));
            }
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
