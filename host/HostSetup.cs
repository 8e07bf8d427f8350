// The start's setup, shared by the console host and the tests: the stand-in platform, the app's
// platform services, the web service address, then the app itself, and the push token a phone's
// push service would hand the app (a plain stand-in: no push service can be had here).
using System;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using RallaTec.Helpers;
using RallaTec.Interfaces;
using RallaTec.Platform;
using RallaTec.Services;
using Xamarin.Forms;

namespace RallaTec.Host
{
    public static class HostSetup
    {
        public const string DefaultApi = "http://127.0.0.1:5080/api";

        public static App Start(string dataFolder, string baseUri)
        {
            Directory.CreateDirectory(dataFolder);
            FormsPlatform.Init(dataFolder);
            DependencyService.RegisterSingleton<ISQLite>(new SQLiteService(dataFolder));
            DependencyService.RegisterSingleton<ISave>(new SaveService(dataFolder));
            DependencyService.RegisterSingleton<ISavePdfFile>(new SavePdfFileService(dataFolder));
            DependencyService.RegisterSingleton<IMediaService>(new MediaService(dataFolder));
            WebServiceDetails.BaseUri = baseUri.TrimEnd('/');
            // The app registers its services in the global SimpleIoc on each start.
            SimpleIoc.Default.Reset();
            var app = FormsPlatform.LoadApplication(() => new App());
            FormsPlatform.WaitIdle();
            // The push service's token for this install, kept in the data folder.
            var tokenFile = Path.Combine(dataFolder, "pushtoken.txt");
            if (!File.Exists(tokenFile))
            {
                File.WriteAllText(tokenFile, Guid.NewGuid().ToString("N"));
            }
            var token = File.ReadAllText(tokenFile);
            FormsPlatform.Invoke(() =>
            {
                App.DeviceToken = token;
                LocalStorage.GeneralFirebaseToken = token;
                MessagingCenter.Send(token, "UpdateDeviceToken");
            });
            FormsPlatform.WaitIdle();
            return app;
        }
    }
}
