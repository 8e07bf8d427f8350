// Stand-in for the phone platform: the device services Xamarin.Forms asks the platform for
// (Device.PlatformServices), answered for a console "device" with no screen.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RallaTec.Platform
{
    internal class ConsolePlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _dataFolder;

        public ConsolePlatformServices(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public bool IsInvokeRequired => !UiDispatcher.IsUiThread;

        /// <summary>
        /// Fixed at Light in this stub, whereas a phone reports whether its system is set to dark
        /// or light.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => FormsPlatform.RuntimePlatformName;

        public void BeginInvokeOnMainThread(Action action)
        {
            UiDispatcher.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new NoAnimationTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        public string GetMD5Hash(string input)
        {
            return GetHash(input);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return Http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStorage(Path.Combine(_dataFolder, "IsolatedStorage"));
        }

        /// <summary>
        /// Only prints the address in this stub; a phone opens it in another app, such as the
        /// browser.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[open uri] " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            FormsPlatform.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            Console.WriteLine("[quit]");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every native view measures as zero by zero in this stub, unlike a phone, which
            // measures the native control.
            return new SizeRequest(new Size(0, 0));
        }

        // Nothing is drawn, so animations finish at once.
        private class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
                UiDispatcher.Post(SendFinish);
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    internal class ConsoleDeviceInfo : DeviceInfo
    {
        public ConsoleDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
