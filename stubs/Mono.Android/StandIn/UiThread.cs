// Stand-in for the phone's main (UI) thread and its looper: one thread that runs posted work in order,
// with a SynchronizationContext so awaits on it come back to it. An exception that escapes posted work
// goes to AndroidEnvironment.UnhandledExceptionRaiser; unhandled there, it crashes the app as on a device.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.StandIn
{
    internal static class UiThread
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly Thread Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        private static int _pending;
        internal static long LastWork = Environment.TickCount64;

        static UiThread() => Thread.Start();

        public static bool IsCurrent => System.Threading.Thread.CurrentThread == Thread;
        public static bool Idle => Volatile.Read(ref _pending) == 0;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            Queue.Add(action);
        }

        /// <summary>Runs at once when called on the UI thread, else posts (Activity.RunOnUiThread).</summary>
        public static void Run(Action action)
        {
            if (IsCurrent) action();
            else Post(action);
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Context());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Crash(e); }
                finally
                {
                    LastWork = Environment.TickCount64;
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        private static void Crash(Exception e)
        {
            var args = new Runtime.RaiseThrowableEventArgs(e);
            Runtime.AndroidEnvironment.Raise(args);
            if (args.Handled) return;
            Util.Log.Write('E', "AndroidRuntime", "FATAL EXCEPTION: main " + e);
            Phone.Kill();
        }

        private sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsCurrent)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                UiThread.Post(() =>
                {
                    try { d(state); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
