/*
 * Drives the credential login screen: LoginCommand checks that both fields are filled, calls the
 * login API, stores the returned token and identity in LocalStorage and replaces the app's main
 * page according to the returned role. The role "T" opens the teacher class list and "S" opens the
 * student main page, both inside the shared master-detail shell with a fresh menu. For students, a
 * stored Firebase token is sent to the server before navigating, and a failure there is logged
 * without stopping the login. ForgetPasswordCommand pushes the forgot-password page at most once
 * per appearance, a guard that PageAppearing resets. Any exception during the login call ends in
 * the same invalid-credentials alert.
 */
using Acr.UserDialogs;
using RallaTec.Helpers;
using RallaTec.Interfaces;
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Views.Login;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Login
{
    /// <summary>
    /// This LoginPageVM class will be used to perform some event on Login Page
    /// </summary>
    public class LoginPageVM : BaseViewModel, ILoginPageVM
    {
        private const string _emailRegex = @"^[a-z][a-z|0-9|]*([_][a-z|0-9]+)*([.][a-z|0-9]+([_][a-z|0-9]+)*)?@[a-z][a-z|0-9|]*\.([a-z][a-z|0-9]*(\.[a-z][a-z|0-9]*)?)$";
        public string emailRegex = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

        /// <summary>
        /// Counts forgot-password pushes since the page last appeared; a push is allowed only while
        /// it is 0.
        /// </summary>
        private int _loginPageCount = 0;



        public LoginPageVM(INavigation nav)
            : base(null)
        {
            this.Navigation = nav;
           
            // Both commands bind to async void handlers, so each handler reports its own errors.
            LoginCommand = new Command(OnLoginAsync);
            ForgetPasswordCommand = new Command(OnForgetPasswordAsync);
        }

        /// <summary>
        /// This LoginCommand is used to execute action on login  button click
        /// </summary>
        public Command LoginCommand { get; set; }

        /// <summary>
        /// This ForgetPasswordCommand is used to execute action on ForgetPasswordCommand  button click
        /// </summary>
        public Command ForgetPasswordCommand { get; set; }


        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _UserName;

        /// <summary>
        /// The UserName
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _Password;

        /// <summary>
        /// The Password
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }


        /// <summary>
        /// This method is used to set values at the time of page apear
        /// </summary> 
        public void PageAppearing()
        {
            // Resets the guard so the forgot-password link works again after the user returns from
            // that page.
            _loginPageCount = 0;
        }

        /// <summary>
        ///  This OnForgetPasswordAsync method will use for OnForgetPasswordAsync
        /// </summary>        
        public async void OnForgetPasswordAsync()
        {
            // The counter is raised before the awaited push, so a second tap while the page is
            // still being pushed sees 1 and does nothing.
            if (_loginPageCount == 0)
            {
                Analytics.TrackEvent("Forget password");

                _loginPageCount++;
                await Navigation.PushAsync(new ForgotPasswordPage());
            }

        }

        /// <summary>
        ///  This OnLoginAsync method will use for OnLoginAsync
        /// </summary>        
        public async void OnLoginAsync()
        {
            // Exceptions escaping an async void method are not seen by the caller, so anything
            // thrown here is logged instead.
            try
            {
                if (!Validate())
                {
                    return;
                }

                Analytics.TrackEvent("Logging in");

                await GetLoginDetails();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// This method is used to validate fields.
        /// </summary> 
        /// <returns>bool</returns>
        private bool Validate()
        {
            // The username is checked first, so with both fields empty only the username alert
            // appears.
            if (string.IsNullOrEmpty(UserName))
            {
                UserDialogs.Instance.Alert("Please enter your username or email.");
                return false;
            }
            if (string.IsNullOrEmpty(Password))
            {
                UserDialogs.Instance.Alert("Please enter your password.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get login details
        /// </summary>
        /// <returns></returns>
        public async Task GetLoginDetails()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    #region Login api
                    // The typed UserName goes into the email field of the request whether the user
                    // entered a username or an email.
                    var data = await _businessCode.LoginApi(new LoginRequestModel
                    {
                        email = UserName,
                        password = Password
                    });

                    // The App Center user id is set to the typed name before the role is known.
                    AppCenter.SetUserId(UserName);

                    // These values are stored before the role check, so they persist even when the
                    // role is neither "T" nor "S"; in that case no navigation happens and the
                    // finally block only hides the overlay.
                    LocalStorage.GeneralAuthorizationToken = data.access_token;
                    LocalStorage.GeneralUserRole = data.userType;
                    LocalStorage.GeneralUserId = data.userId;
                    LocalStorage.GeneralTeacherId = data.teacherId;
                    LocalStorage.GeneralStudentId = data.studentId;
                    LocalStorage.GeneralRealName = data.realName;


                    // Compares the role just stored from the response: "T" is treated as a
                    // teacher, "S" as a student.
                    if (LocalStorage.GeneralUserRole == "T")
                    {
                        LocalStorage.GeneralIsLogin = "True";
                        Constants.LoggedInAs = "Teacher";
                        // The menu and detail are rebuilt on each login so they reflect the new
                        // role, and MainPage is swapped last so the shell is complete when shown.
                        App.masterDetailPage.Master = new Views.Menu.MenuPage();
                        App.masterDetailPage.Detail = new NavigationPage(new Views.Classes.AllClassesPage());
                        Xamarin.Forms.Application.Current.MainPage = App.masterDetailPage;
                    }
                    else if (LocalStorage.GeneralUserRole == "S")
                    {
                        // The device token is sent only if one was stored earlier, and it is
                        // awaited so it completes before the student page replaces this one.
                        if (!string.IsNullOrEmpty(LocalStorage.GeneralFirebaseToken))
                        {
                            await UpdateFirebaseToken();
                        }

                        LocalStorage.GeneralIsLogin = "True";
                        Constants.LoggedInAs = "Student";
                        App.masterDetailPage.Master = new Views.Menu.MenuPage();
                        App.masterDetailPage.Detail = new NavigationPage(new Views.Students.StudentMainPage());
                        Xamarin.Forms.Application.Current.MainPage = App.masterDetailPage;
                    }

                    #endregion
                }
                else
                {
                    // The overlay is hidden before the alert so the alert is not covered.
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                // Every exception, including server or parsing failures, produces the "Invalid
                // username or password" alert after being logged with its location.
                Crashes.TrackError(ex, new Dictionary<string, string> {
                         { "Where", "perform login" }
                    });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Invalid username or password", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// Sends the stored Firebase token with the user id, device id and platform name; the role
        /// and _businessCode are checked again so the method does nothing for non-students, and
        /// errors are logged and swallowed so login carries on.
        /// </summary>
        public async Task UpdateFirebaseToken()
        {
            try
            {
                if (LocalStorage.GeneralUserRole == "S" && _businessCode != null)
                {
                    var request = new UpdateStudentDeviceTokenRequestModel()
                    {
                        id = LocalStorage.GeneralUserId,
                        studentDeviceId = CrossDeviceInfo.Current.Id,
                        studentDeviceType = Device.RuntimePlatform,
                        studentDeviceToken = LocalStorage.GeneralFirebaseToken
                    };

                    await _businessCode.UpdateStudentDeviceTokenApi(request);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }       
    }
}
