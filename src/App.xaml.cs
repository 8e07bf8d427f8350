/*
 * Boots the Xamarin.Forms application. It registers global exception handlers that report to App
 * Center Crashes, builds the Autofac container, reads the business-code service from SimpleIoc and
 * picks the first page from the stored login role. While the app runs, a repeating timer raises
 * exam-ending alerts and a MessagingCenter subscription sends the student device token to the
 * server. OnSleep and OnResume together add up, in LocalStorage, the minutes spent away during an
 * assessment. OnResume also returns the user to login once the stored token has expired.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using RallaTec.BusinessCode;
using RallaTec.Helpers;
using RallaTec.Utilities;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using RallaTec.Views.Menu;
using RallaTec.Views.Students;
using RallaTec.Views.Teachers;
using DLToolkit.Forms.Controls;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Autofac;
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using RallaTec.Models.Assessment;
using Plugin.DeviceInfo;

namespace RallaTec
{
    public partial class App : Application
    {

        #region Variable
        /// <summary>
        /// Holds the container built by AppSetup.CreateContainer; nothing else in this class reads
        /// it.
        /// </summary>
        private static IContainer _container;
        /// <summary>
        /// Taken from SimpleIoc's default instance, not from _container, and null-checked before
        /// the device-token update uses it.
        /// </summary>
        protected readonly IBusinessCode _businessCode;
        /// <summary>
        /// Static so that the constructor and OnResume work on the same page; the constructor
        /// replaces this initial instance.
        /// </summary>
        public static MasterDetailPage masterDetailPage = new MasterDetailPage();
        /// <summary>
        /// Read only when the UpdateDeviceToken message arrives, so it must hold the token by the
        /// time that message is sent, otherwise an empty token is uploaded.
        /// </summary>
        public static string DeviceToken = "";
        #endregion

        #region Constructor
        public App()
        {
            try
            {
                // Set first so the experimental Shapes and SwipeView controls are enabled before
                // any page is built.
                Device.SetFlags(new[] { "Shapes_Experimental", "SwipeView_Experimental" });
                // Both handlers are hooked before the rest of startup, so later unhandled and
                // unobserved task failures are sent to Crashes.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                InitializeComponent();
                FlowListView.Init();
                AppSetup setup = new AppSetup();
                _container = setup.CreateContainer();
                _businessCode = SimpleIoc.Default.GetInstance<IBusinessCode>();

                if (string.IsNullOrEmpty(LocalStorage.GeneralCurrentTimeAway))
                {
                    LocalStorage.GeneralCurrentTimeAway = "0";
                }

                masterDetailPage = new MasterDetailPage();
                // Disables the swipe gesture that opens the menu on iOS; on UWP, Split keeps the
                // menu shown beside the detail page.
                if (Device.RuntimePlatform == global::Xamarin.Forms.Device.iOS)
                {
                    masterDetailPage.IsGestureEnabled = false;
                }
                if (Device.RuntimePlatform == global::Xamarin.Forms.Device.UWP)
                {
                    masterDetailPage.MasterBehavior = MasterBehavior.Split;
                }
                // Both the login flag and the role must be present; a stored role other than "T"
                // or "S" leaves MainPage unset by this constructor.
                if (!string.IsNullOrEmpty(LocalStorage.GeneralIsLogin) && !string.IsNullOrEmpty(LocalStorage.GeneralUserRole))
                {
                    if (LocalStorage.GeneralUserRole == "T")
                    {
                        Constants.LoggedInAs = "Teacher";
                        masterDetailPage.Master = new MenuPage();
                        masterDetailPage.Detail = new NavigationPage(new AllClassesPage())
                        {
                            BarTextColor = Xamarin.Forms.Color.Black
                        };
                        Application.Current.MainPage = masterDetailPage;
                    }
                    else if (LocalStorage.GeneralUserRole == "S")
                    {
                        Constants.LoggedInAs = "Student";
                        masterDetailPage.Master = new MenuPage();
                        masterDetailPage.Detail = new NavigationPage(new StudentMainPage())
                        {
                            BarTextColor = Xamarin.Forms.Color.Black
                        };
                        Application.Current.MainPage = masterDetailPage;
                    }
                }
                else
                {
                    // Shown whenever the login flag or the role is empty.
                    MainPage = new StudentLogin();
                }

                // Runs every 50 seconds; returning true keeps the timer repeating for the life of
                // the app.
                Device.StartTimer(TimeSpan.FromMilliseconds(50000), () =>
                {
                    #region Exam Alert

                    if (LocalStorage.GeneralIsExamStarted == "True" && !string.IsNullOrEmpty(LocalStorage.GeneralExamEndTime))
                    {
                        // Remaining minutes are rounded to the nearest whole number, e.g. an end
                        // time 15 min 20 s away gives 15.33, which becomes 15 and triggers the
                        // 15-minute alert.
                        int remains = Convert.ToInt32(Convert.ToDateTime(LocalStorage.GeneralExamEndTime).Subtract(DateTime.Now).TotalMinutes);

                        if (remains == 15)
                        {
                            Application.Current.MainPage.DisplayAlert("Alert", "The exam will  be over in 15 minutes", "OK");
                        }
                        if (remains == 5)
                        {
                            Application.Current.MainPage.DisplayAlert("Alert", "The exam will  be over in 5 minutes", "OK");
                        }
                        if (remains == 1)
                        {
                            Application.Current.MainPage.DisplayAlert("Alert", "The exam will  be over in 1 minute", "OK");
                        }
                    }
                    #endregion
                    return true;
                });
                // The string the message carries is ignored; the token comes from the static
                // DeviceToken. The work is moved to the main thread because it may touch dialogs.
                MessagingCenter.Subscribe<string>(this, "UpdateDeviceToken", (sender) =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            // Only students have their device id, platform and token uploaded.
                            if (LocalStorage.GeneralUserRole == "S")
                            {
                                if (_businessCode != null)
                                {
                                    UpdateStudentDeviceTokenRequestModel updateStudentDeviceTokenRequestModel = new UpdateStudentDeviceTokenRequestModel()
                                    {
                                        id = LocalStorage.GeneralUserId,
                                        studentDeviceId = CrossDeviceInfo.Current.Id,
                                        studentDeviceType = Device.RuntimePlatform,
                                        studentDeviceToken = DeviceToken
                                    };
                                    await _businessCode.UpdateStudentDeviceTokenApi(updateStudentDeviceTokenRequestModel);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Closes any loading dialog still open, then reports the failure
                            // without rethrowing.
                            UserDialogs.Instance.HideLoading();
                            Crashes.TrackError(ex);
                        }
                    });
                });

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Starts App Center with Analytics and Crashes; the TrackEvent and TrackError calls in
        /// this class depend on it.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android=<android-app-secret>;" + "ios=<ios-app-secret>;" + "uwp=<uwp-app-secret>",
                   typeof(Analytics), typeof(Crashes));
            Analytics.TrackEvent("OnStart");

        }
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Crashes.TrackError(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so only values that are actually Exception
            // instances are reported.
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                //Log exceptions in app center
                Crashes.TrackError(exception);
            }
        }
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            Analytics.TrackEvent("OnSleep");
            // Stamps the moment the app goes to sleep in round-trip "O" format, which OnResume
            // parses back with Convert.ToDateTime.
            if (LocalStorage.GeneralIsAssesmentStarted.Equals("True"))
            {
                LocalStorage.GeneralPreviousTime = DateTime.Now.ToString("O");
            }
        }

        protected async override void OnResume()
        {
            // Handle when your app resumes
            Analytics.TrackEvent("OnResume");
            try
            {
                if (LocalStorage.GeneralIsAssesmentStarted.Equals("True"))
                {
                    // E.g. slept at 10:00:00 and resumed at 10:03:30 gives 3.5 minutes; with a
                    // stored total of "2" the new total 5.5 is written to both the current and
                    // total keys.
                    double timeAwayNow = DateTime.Now.Subtract(Convert.ToDateTime(LocalStorage.GeneralPreviousTime)).TotalMinutes;
                    double totalTimeAway = Convert.ToDouble(LocalStorage.GeneralCurrentTimeAway);
                    totalTimeAway += timeAwayNow;
                    LocalStorage.GeneralCurrentTimeAway = totalTimeAway.ToString();
                    LocalStorage.GeneralTotalTimeAway = LocalStorage.GeneralCurrentTimeAway;
                }
                // The expiry check is skipped when no token is stored.
                if (!string.IsNullOrEmpty(LocalStorage.GeneralAuthorizationToken))
                {
                    #region Check Is Token Expired

                    // When IsTokenExpired returns true, local records are cleared and the login page
                    // replaces the menu.
                    var isExpired = await Utility.IsTokenExpired();
                    if (isExpired)
                    {
                        Utility.RemoveAllLocalRecord();
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                        // Closes the menu on the shared page in case it was open when the login
                        // page replaced it.
                        masterDetailPage.IsPresented = false;
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // OnResume is async void, so an exception that escaped here could not be awaited
                // by a caller; it is reported instead.
                Crashes.TrackError(ex);
            }
        }
        #endregion
    }
}
