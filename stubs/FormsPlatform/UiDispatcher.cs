// Stand-in for the phone platform: the phone's main (UI) thread. One thread runs queued work in
// order; its SynchronizationContext sends every await continuation back to that queue and counts
// the async void methods (event handlers, OnAppearing, commands) that are still running, so a test
// can wait until the app has nothing left to do.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RallaTec.Platform
{
    internal static class UiDispatcher
    {
        private static readonly object Gate = new object();
        private static readonly Queue<Action> Work = new Queue<Action>();
        private static Thread _thread;
        private static bool _running;
        private static int _operations;

        public static bool IsUiThread => Thread.CurrentThread == _thread;

        public static void Start()
        {
            lock (Gate)
            {
                if (_thread != null)
                {
                    return;
                }
                _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                _thread.Start();
            }
        }

        public static void Post(Action action)
        {
            lock (Gate)
            {
                Work.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void WaitIdle(int timeoutMilliseconds)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (Gate)
            {
                while (Work.Count > 0 || _running || _operations > 0)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        throw new TimeoutException(string.Format(
                            "The UI queue was not idle after {0} ms: {1} queued, {2} async void methods still running.",
                            timeoutMilliseconds, Work.Count + (_running ? 1 : 0), _operations));
                    }
                    Monitor.Wait(Gate, left);
                }
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            while (true)
            {
                Action action;
                lock (Gate)
                {
                    while (Work.Count == 0)
                    {
                        Monitor.Wait(Gate);
                    }
                    action = Work.Dequeue();
                    _running = true;
                }
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The loop goes on with the next queued item after an exception, where on a
                    // phone an unhandled exception on the main thread ends the app.
                    FormsPlatform.ReportError(ex);
                }
                lock (Gate)
                {
                    _running = false;
                    Monitor.PulseAll(Gate);
                }
            }
        }

        private static void ChangeOperations(int change)
        {
            lock (Gate)
            {
                _operations += change;
                Monitor.PulseAll(Gate);
            }
        }

        private class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                UiDispatcher.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Invoke<object>(() =>
                {
                    d(state);
                    return null;
                });
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public override void OperationStarted()
            {
                ChangeOperations(1);
            }

            public override void OperationCompleted()
            {
                ChangeOperations(-1);
            }
        }
    }
}
