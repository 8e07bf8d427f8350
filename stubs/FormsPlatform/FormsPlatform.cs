// Stand-in for the phone platform: what MainActivity and the Xamarin.Forms renderers do for the app,
// for a console with no screen. Init sets up the device; LoadApplication starts the app; the rest is
// for whoever drives it (the host, a test): answers for dialogs, the dialogs shown, the page on
// screen, waiting until the UI thread has nothing left to do, and running the started timers now.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RallaTec.Platform
{
    public static class FormsPlatform
    {
        /// <summary>Device.RuntimePlatform on this stand-in.</summary>
        public const string RuntimePlatformName = "Console";

        private static readonly object Gate = new object();
        private static readonly List<AlertRecord> AlertList = new List<AlertRecord>();
        private static readonly List<Exception> ErrorList = new List<Exception>();
        private static readonly Dictionary<Timer, Action> Timers = new Dictionary<Timer, Action>();
        private static PageLifecycle _lifecycle;

        /// <summary>The folder given to Init: Application.Properties and the image cache live here.</summary>
        public static string DataFolder { get; private set; }

        /// <summary>What the person presses next, one entry per dialog: an alert's button text (its
        /// accept text answers true, anything else false) or an action sheet's entry. With nothing
        /// queued a dialog is cancelled. An alert with only a cancel button takes nothing.</summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>Every alert and action sheet shown since Init, oldest first.</summary>
        public static IReadOnlyList<AlertRecord> Alerts
        {
            get
            {
                lock (Gate)
                {
                    return AlertList.ToList();
                }
            }
        }

        /// <summary>Exceptions that escaped work on the UI thread (for example from an async void
        /// handler) since Init; on a phone each would have crashed the app.</summary>
        public static IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (Gate)
                {
                    return ErrorList.ToList();
                }
            }
        }

        /// <summary>The page on top: MainPage, or the top modal page, followed through a
        /// MasterDetailPage's Detail and a NavigationPage's top page.</summary>
        public static Page CurrentPage => _lifecycle?.CurrentPage;

        /// <summary>Raised on the UI thread, after its Appearing, for each page that comes on screen
        /// (not for the MasterDetailPage or NavigationPage around it; for the Master when it opens).</summary>
        public static event Action<Page> PageShown;

        /// <summary>Sets up the device: Device.PlatformServices, the UI thread, the dialogs, and
        /// Application.Properties kept in dataFolder. Called again, it starts afresh: the loaded
        /// app is let go, its timers stopped, and Answers, Alerts and Errors emptied.</summary>
        public static void Init(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            UiDispatcher.Start();
            Invoke(() =>
            {
                _lifecycle?.Detach();
                _lifecycle = null;
                lock (Gate)
                {
                    foreach (var timer in Timers.Keys)
                    {
                        timer.Dispose();
                    }
                    Timers.Clear();
                    AlertList.Clear();
                    ErrorList.Clear();
                }
                Answers.Clear();
                DataFolder = dataFolder;
                Device.PlatformServices = new ConsolePlatformServices(dataFolder);
                Device.Info = new ConsoleDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(dataFolder));
                Dialogs.Subscribe();
            });
        }

        /// <summary>Creates the app on the UI thread (as the phone does), sends it OnStart, and shows
        /// its MainPage. Call after Init.</summary>
        public static T LoadApplication<T>(Func<T> create) where T : Application
        {
            return Invoke(() =>
            {
                _lifecycle?.Detach();
                var application = create();
                _lifecycle = new PageLifecycle(application);
                application.SendStart();
                _lifecycle.Refresh();
                return application;
            });
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown.</summary>
        public static void Invoke(Action action)
        {
            UiDispatcher.Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>Runs the function on the UI thread and returns its result; its exception is rethrown.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            return UiDispatcher.Invoke(func);
        }

        /// <summary>Waits until the UI queue is empty and no async void method started on the UI
        /// thread is still running (an awaited web call, Task.Delay or dialog keeps it busy; a
        /// Device.StartTimer waiting for its next tick does not). Throws TimeoutException.</summary>
        public static void WaitIdle(int timeoutMilliseconds = 10000)
        {
            UiDispatcher.WaitIdle(timeoutMilliseconds);
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiDispatcher.Post(() => Tick(timer, interval, callback)));
            lock (Gate)
            {
                Timers.Add(timer, () => Tick(timer, interval, callback));
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Runs each started Device.StartTimer callback now, on the UI thread, as if its
        /// interval had passed (each then waits a whole interval again), so a test need not wait
        /// for it.</summary>
        public static void RunTimers()
        {
            List<Action> ticks;
            lock (Gate)
            {
                ticks = Timers.Values.ToList();
            }
            Invoke(() => ticks.ForEach(tick => tick()));
        }

        internal static void OnPageShown(Page page)
        {
            PageShown?.Invoke(page);
        }

        internal static void AddAlert(AlertRecord alert)
        {
            lock (Gate)
            {
                AlertList.Add(alert);
            }
        }

        internal static void ReportError(Exception error)
        {
            Console.WriteLine("[error] " + error);
            lock (Gate)
            {
                ErrorList.Add(error);
            }
        }

        // A timer stopped by Init (a new start) no longer calls back.
        private static void Tick(Timer timer, TimeSpan interval, Func<bool> callback)
        {
            if (!IsRunning(timer))
            {
                return;
            }
            bool again = callback();
            if (!IsRunning(timer))
            {
                return;
            }
            if (again)
            {
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
            else
            {
                lock (Gate)
                {
                    Timers.Remove(timer);
                }
                timer.Dispose();
            }
        }

        private static bool IsRunning(Timer timer)
        {
            lock (Gate)
            {
                return Timers.ContainsKey(timer);
            }
        }
    }
}
