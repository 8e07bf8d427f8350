/*
 * Covers sign-in and sign-out for both roles, the forgot-password flow and the side menu, driving
 * the pages and reading back LocalStorage, the dialog log and the server. The app opens on the
 * student login page, so tests that need the teacher form first tap its link. StudentOnServer
 * makes a raw authorized request to see the stored device fields, and InstallToken reads the token
 * kept in the data folder. The two device tests compare these after a sign-in and after a restart.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RallaTec.Common;
using RallaTec.Models.Accounts;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using RallaTec.Views.Settings;
using RallaTec.Views.Students;
using RallaTec.Views.Teachers;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    public class LoginTests : TestApp
    {
        [Fact]
        public void TeacherSignsInAndSessionIsStored()
        {
            SignInAsTeacher();
            Assert.IsType<AllClassesPage>(Page);
            Assert.IsType<MasterDetailPage>(App.MainPage);
            // The session is stored as strings: role "T" for a teacher and "True" for the login
            // flag.
            Assert.Equal("T", LocalStorage.GeneralUserRole);
            Assert.Equal("True", LocalStorage.GeneralIsLogin);
            Assert.NotEmpty(LocalStorage.GeneralAuthorizationToken);
            Assert.NotEmpty(LocalStorage.GeneralTeacherId);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void TeacherLoginRefusesEmptyFieldsAndWrongPassword()
        {
            Driver.Tap("Teacher login here");
            // Two Login taps, first with nothing typed and then with only the user name; each
            // raises the alert for the first empty field, in that order.
            Driver.Tap("Login");
            Driver.Type("Username or email", TeacherEmail);
            Driver.Tap("Login");
            Assert.Equal(new[] { "alert: Please enter your username or email.", "alert: Please enter your password." }, UserDialogs.Shown);

            Driver.Type("Password", "wrong");
            Driver.Tap("Login");
            // The refusal text carries a second "Alert: " prefix, and after it the login flag
            // stays empty rather than false.
            Assert.Contains("alert: Alert: Invalid username or password", UserDialogs.Shown);
            Assert.IsType<LoginPage>(Page);
            Assert.Empty(LocalStorage.GeneralIsLogin);

            Driver.Tap("Student login here");
            Assert.IsType<StudentLogin>(Page);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void StudentSignsInWithNameAndCodeAndAssessmentOpens()
        {
            var (inClass, student) = AddClassWithStudent();
            AddAssessment(inClass.id, "Maths of Ann Lee", AssessmentType.Pdf, 10);
            // The name is typed in lower case with outer spaces, and the code is lower-cased, so
            // sign-in must match both while ignoring case and surrounding spaces.
            Driver.Type("Please enter your name", " ann lee ");
            Driver.Type("Class Code", inClass.code.ToLowerInvariant());
            Driver.Tap("Login");

            // With an assessment waiting, sign-in opens it directly, and going back lands on the
            // student main page.
            Assert.IsType<StudentAssessmentViewPage>(Page);
            Assert.Contains("Maths of Ann Lee", Driver.Screen());
            Assert.Equal("S", LocalStorage.GeneralUserRole);
            Assert.Equal(student.id, LocalStorage.GeneralUserId);
            Driver.TapIcon("BackCommand");
            Assert.IsType<StudentMainPage>(Page);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void StudentLoginNeedsNameAndCodeAndShowsServerRefusal()
        {
            Driver.Tap("Login");
            Driver.Type("Please enter your name", "Nobody");
            Driver.Tap("Login");
            Driver.Type("Class Code", "NOSUCH");
            Driver.Tap("Login");

            // The third alert is the server's refusal, passed through after the "Login failed: "
            // prefix.
            Assert.Equal(new[] { "alert: Name is required", "alert: Class code is required", "alert: Login failed: No class has this class code" }, UserDialogs.Shown);
            Assert.IsType<StudentLogin>(Page);
            Assert.Empty(LocalStorage.GeneralIsLogin);
            Assert.Empty(FormsPlatform.Errors);
        }

        /// <summary>
        /// The student's row as the server holds it, device fields included.
        /// </summary>
        static JToken StudentOnServer(string id)
        {
            var client = new HttpClient();
            // The teacher's access token from LoginApi authorizes the raw request; Result blocks
            // until the JSON arrives, and Single throws when no row has the id.
            var teacher = Call(b => b.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", teacher.access_token);
            return JObject.Parse(client.GetStringAsync(BaseUri + "/Student/GetStudents").Result)["data"].Single(s => (string)s["id"] == id);
        }

        /// <summary>
        /// Read fresh at each use from pushtoken.txt in the current data folder.
        /// </summary>
        static string InstallToken => File.ReadAllText(Path.Combine(FormsPlatform.DataFolder, "pushtoken.txt"));

        [Fact]
        public void StudentSigningInOnLoginPageSendsTheInstallsDeviceToken()
        {
            var (_, student) = AddClassWithStudent("Ben Ray");
            Driver.Tap("Teacher login here");
            // A student account signs in on the teacher form with email and password, and ends on
            // the student main page.
            Driver.Type("Username or email", student.email);
            Driver.Type("Password", "1234");
            Driver.Tap("Login");
            Assert.IsType<StudentMainPage>(Page);

            var stored = StudentOnServer(student.id);
            Assert.NotEmpty(InstallToken);
            Assert.Equal(InstallToken, (string)stored["studentDeviceToken"]);
            Assert.Equal(FormsPlatform.RuntimePlatformName, (string)stored["studentDeviceType"]);
            Assert.NotEmpty((string)stored["studentDeviceId"]);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void StoredStudentSessionSendsTheDeviceTokenOnStart()
        {
            var (c, student) = AddClassWithStudent("Cal Ray");
            SignInAsStudent(c.code, "Cal Ray");
            // Signing in with class code and name leaves the server's device token empty.
            Assert.Null((string)StudentOnServer(student.id)["studentDeviceToken"]);

            // Restarting on the same data folder keeps the stored student session, so the app
            // opens the student main page and then sends the install token.
            HostSetup.Start(FormsPlatform.DataFolder, BaseUri);
            Assert.IsType<StudentMainPage>(Page);
            Assert.Equal(InstallToken, (string)StudentOnServer(student.id)["studentDeviceToken"]);
        }

        [Fact]
        public void ForgotPasswordOpensReturnsAndSubmits()
        {
            Driver.Tap("Teacher login here");
            Driver.Tap("Forgot password?");
            Assert.IsType<ForgotPasswordPage>(Page);
            Driver.TapIcon("BackCommand");
            Assert.IsType<LoginPage>(Page);

            Driver.Tap("Forgot password?");
            Driver.Tap("Submit");
            // Submitting with no address raises this alert; with an address, the reply does not
            // say whether an account exists, and the form returns to the login page.
            Assert.Equal("alert: Alert: Please enter your email address", UserDialogs.Shown.Last());
            Driver.Type("Username or email", TeacherEmail);
            Driver.Tap("Submit");
            Assert.Contains("alert: If the address belongs to an account, a reset mail has been sent", UserDialogs.Shown);
            Assert.IsType<LoginPage>(Page);
            Driver.Tap("Forgot password?");
            Assert.IsType<ForgotPasswordPage>(Page);
            Assert.Empty(FormsPlatform.Errors);

            // An address with a plus sign reaches the server as typed.
            var sent = new SentUrl();
            // Posts through SentUrl instead of the network; the parsed query must give back the
            // plus sign, which ParseQueryString turns into a space unless the address was
            // percent-encoded.
            new BusinessCode.BuisnessCode(sent).ForgotPasswordApi(new ForgotPasswordRequestModel(), "ann+1@school.test").Wait();
            Assert.Equal("ann+1@school.test", System.Web.HttpUtility.ParseQueryString(new Uri(sent.Url).Query)["emailId"]);
        }

        /// <summary>
        /// Keeps the address of the last call instead of sending it.
        /// </summary>
        class SentUrl : Providers.IApiProvider
        {
            /// <summary>
            /// Null until PostAsync runs; GetAsync neither records nor sends anything.
            /// </summary>
            public string Url;

            public Task<T> GetAsync<T>(string url, Dictionary<string, string> headers = null) => Task.FromResult(default(T));

            public Task<T> PostAsync<T, TR>(string url, TR body, Dictionary<string, string> headers = null)
            {
                Url = url;
                return Task.FromResult(default(T));
            }
        }

        [Fact]
        public void MenuSwapsPagesAndLogoutAsksFirst()
        {
            SignInAsTeacher();
            var menu = (MasterDetailPage)App.MainPage;
            Driver.TapIcon("MenuCommand");
            Assert.True(menu.IsPresented);
            // The menu is laid out at the phone's width (360): two tiles a row beside 45 of margins.
            Assert.Equal(157, ((Views.Menu.MenuPageVM)menu.Master.BindingContext).ItemHeight);
            Driver.TapIcon("CloseCommand");
            Assert.False(menu.IsPresented);

            Driver.TapIcon("MenuCommand");
            Driver.Tap("Teachers");
            Assert.IsType<AllTeachersPage>(Page);
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Settings");
            Assert.IsType<SettingsPage>(Page);
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Classes");
            Assert.IsType<AllClassesPage>(Page);
            Assert.False(menu.IsPresented);

            Driver.TapIcon("MenuCommand");
            Driver.Tap("Logout");
            // With no answer queued, the confirm is logged as NO, so both the menu page and the
            // login flag stay.
            Assert.Contains("confirm: Are you sure, you want to logout ? -> NO", UserDialogs.Shown);
            Assert.Same(menu, App.MainPage);
            Assert.Equal("True", LocalStorage.GeneralIsLogin);

            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.Tap("Logout");
            Assert.IsType<LoginPage>(Page);
            Assert.Empty(LocalStorage.GeneralIsLogin);
            Assert.Empty(LocalStorage.GeneralAuthorizationToken);
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
