/*
 * Logs a student in with a name and a class code instead of credentials, sending the device id and
 * platform along. On success it stores the returned token and identity in LocalStorage, installs
 * the student main page in the app's master-detail shell and, when the response carries an
 * assessment, opens it at once through that page's AssessmentSelectCommand. StudentLoginModel
 * holds the bound input and turns the class code to upper case whenever it is read. Failures are
 * sorted by exception type into an offline alert, a server-message alert and a generic alert.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;
using System;
using System.Windows.Input;
using Xamarin.Forms;


namespace RallaTec.ViewModels.Login
{
    public class StudentLoginViewModel : BaseViewModel
    {
        public StudentLoginViewModel(INavigation nav)
           : base(nav)
        {
            // The device id and platform are filled once at construction; only Name and ClassCode
            // come from the user.
            StudentLogin = new StudentLoginModel
            {
                DeviceId = CrossDeviceInfo.Current.Id,
                DeviceType = Device.RuntimePlatform
            };

            LoginCommand = new Command(DoLogin);
        }

        public ICommand LoginCommand { get; private set; }

        public StudentLoginModel StudentLogin { get; set; }

        async void DoLogin()
        {
            try
            {
                // IsNullOrWhiteSpace rejects a name or code made only of spaces.
                if (string.IsNullOrWhiteSpace(StudentLogin.Name))
                {
                    await UserDialog.AlertAsync("Name is required");
                    return;
                }
                if (string.IsNullOrWhiteSpace(StudentLogin.ClassCode))
                {
                    await UserDialog.AlertAsync("Class code is required");
                    return;
                }

                // Runs before the API call, so when it throws no login request is sent.
                EnsureIsConnected();

                //perform login api
                var data = await _businessCode.StudentLogin(StudentLogin);

                // The App Center user id joins both inputs, giving the form "Name - CODE".
                AppCenter.SetUserId(StudentLogin.Name + " - " + StudentLogin.ClassCode);

                Helpers.LocalStorage.GeneralAuthorizationToken = data.access_token;
                Helpers.LocalStorage.GeneralUserRole = data.userType;
                Helpers.LocalStorage.GeneralUserId = data.userId;
                Helpers.LocalStorage.GeneralStudentId = data.studentId;
                // A teacher id kept from an earlier login is overwritten with an empty string.
                Helpers.LocalStorage.GeneralTeacherId = string.Empty;
                Helpers.LocalStorage.GeneralRealName = data.realName;

                Helpers.LocalStorage.GeneralIsLogin = "True";
                Helpers.Constants.LoggedInAs = "Student";

                // The page is kept in a local so its ViewModel can be used after the shell is
                // installed.
                var page = new Views.Students.StudentMainPage();
                var nav = new NavigationPage(page);
                App.masterDetailPage.Master = new Views.Menu.MenuPage();
                App.masterDetailPage.Detail = nav;
                

                Application.Current.MainPage = App.masterDetailPage;
                //navigate to the page
                if (data.studentAssessment != null)
                {
                    // Runs on the new page's view model only after that page is installed as the
                    // Detail, opening the assessment returned by the login.
                    page.ViewModel.AssessmentSelectCommand.Execute(data.studentAssessment);
                }
            }
            catch (NetworkException)
            {
                // Reached when a NetworkException is thrown, such as from the connectivity check.
                await UserDialog.AlertAsync("Create My Exam required an active Internet connection to log in", "No Internet");
            }
            catch (ApplicationException apex)
            {
                // The message of an ApplicationException is shown as the reason for the failure.
                await UserDialog.AlertAsync(apex.Message, "Login failed");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialog.AlertAsync("Login failed");
            }
        }
    }

    /// <summary>
    /// Bindable input for the student login form; only ClassCode raises change notifications.
    /// </summary>
    public class StudentLoginModel : BindableObject
    {
        private string _code;
        
        public string Name { get; set; }

        public string ClassCode
        {
            // Example: "ab12" is stored as typed but read as "AB12"; a null code stays null.
            get => _code?.ToUpper();
            set
            {
                if (_code != value)
                {
                    _code = value;
                    // The parameterless call raises the change for "ClassCode" through the
                    // caller's member name.
                    OnPropertyChanged();
                }
            }
        }

        public string DeviceId { get; set; }

        public string DeviceType { get; set; }
    }
}
