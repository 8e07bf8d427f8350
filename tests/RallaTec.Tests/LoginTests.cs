using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using RallaTec.BusinessCode;
using RallaTec.Helpers;
using RallaTec.Host;
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Platform;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using RallaTec.Views.Settings;
using RallaTec.Views.Students;
using RallaTec.Views.Teachers;
using Xamarin.Forms;
using Xunit;

namespace RallaTec.Tests
{
    public class LoginTests : TestApp
    {
        public LoginTests()
        {
            UserDialogs.Shown.Clear();
            UserDialogs.ConfirmAnswers.Clear();
        }

        static IBusinessCode Business => SimpleIoc.Default.GetInstance<IBusinessCode>();

        /// <summary>
        /// Through the server as the teacher: a class with one student (email login, password "1234"),
        /// and a PDF assessment when asked. Returns the class code, the student's id and email.
        /// </summary>
        internal static (string Code, string StudentId, string Email) AddClassWithStudent(string name, bool withAssessment, string profilePic = null)
        {
            var teacher = Business.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }).Result;
            LocalStorage.GeneralAuthorizationToken = teacher.access_token;
            var classId = Guid.NewGuid().ToString();
            Business.AddClassesApi(new ClassModel { id = classId, name = "Class of " + name, teacherId = teacher.teacherId, startDate = DateTime.Today }).Wait();
            Business.AddStudentApi(new AddStudentRequestModel
            {
                name = name, classId = classId, email = classId + "@school.test", username = classId + "@school.test", password = "1234",
                address = "1 Main St", dob = new DateTime(2015, 3, 4), joinDate = new DateTime(2025, 9, 1), profilePic = profilePic, isActive = true
            }).Wait();
            if (withAssessment)
            {
                Business.AddAssessmentApi(new AssessmentModel
                {
                    id = Guid.NewGuid().ToString(), name = "Maths of " + name, classId = classId, examType = "Pdf", totalMarks = 10,
                    assessmentFile = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n")), assessmentFileName = "maths.pdf"
                }).Wait();
            }
            var code = Business.GetAllClassesApi().Result.data.Single(c => c.id == classId).code;
            var id = Business.GetStudentByClassIdApi(classId).Result.data.Single().id;
            LocalStorage.GeneralAuthorizationToken = string.Empty;
            return (code, id, classId + "@school.test");
        }

        [Fact]
        public void TeacherSignsInAndSessionIsStored()
        {
            SignInAsTeacher();
            Assert.IsType<AllClassesPage>(Page);
            Assert.IsType<MasterDetailPage>(App.MainPage);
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
            Driver.Tap("Login");
            Driver.Type("Username or email", TeacherEmail);
            Driver.Tap("Login");
            Assert.Equal(new[] { "alert: Please enter your username or email.", "alert: Please enter your password." }, UserDialogs.Shown);

            Driver.Type("Password", "wrong");
            Driver.Tap("Login");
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
            var (code, studentId, _) = AddClassWithStudent("Ann Lee", withAssessment: true);
            Driver.Type("Please enter your name", " ann lee ");
            Driver.Type("Class Code", code.ToLowerInvariant());
            Driver.Tap("Login");

            Assert.IsType<StudentAssessmentViewPage>(Page);
            Assert.Contains("Maths of Ann Lee", Driver.Screen());
            Assert.Equal("S", LocalStorage.GeneralUserRole);
            Assert.Equal(studentId, LocalStorage.GeneralUserId);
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

            Assert.Equal(new[] { "alert: Name is required", "alert: Class code is required", "alert: Login failed: No class has this class code" }, UserDialogs.Shown);
            Assert.IsType<StudentLogin>(Page);
            Assert.Empty(LocalStorage.GeneralIsLogin);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void StudentSigningInOnLoginPageSendsStoredDeviceToken()
        {
            var student = AddClassWithStudent("Ben Ray", withAssessment: false);
            FormsPlatform.Invoke(() => LocalStorage.GeneralFirebaseToken = "device-token-7");
            Driver.Tap("Teacher login here");
            Driver.Type("Username or email", student.Email);
            Driver.Type("Password", "1234");
            Driver.Tap("Login");
            Assert.IsType<StudentMainPage>(Page);

            var client = new HttpClient();
            var teacher = Business.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }).Result;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", teacher.access_token);
            var stored = JObject.Parse(client.GetStringAsync(BaseUri + "/Student/GetStudents").Result)["data"].Single(s => (string)s["id"] == student.StudentId);
            Assert.Equal("device-token-7", (string)stored["studentDeviceToken"]);
            Assert.Empty(FormsPlatform.Errors);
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
            Assert.Equal("alert: Alert: Please enter your email address", UserDialogs.Shown.Last());
            Driver.Type("Username or email", TeacherEmail);
            Driver.Tap("Submit");
            Assert.Contains("alert: If the address belongs to an account, a reset mail has been sent", UserDialogs.Shown);
            Assert.IsType<LoginPage>(Page);
            Driver.Tap("Forgot password?");
            Assert.IsType<ForgotPasswordPage>(Page);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void MenuSwapsPagesAndLogoutAsksFirst()
        {
            SignInAsTeacher();
            var menu = (MasterDetailPage)App.MainPage;
            Driver.TapIcon("MenuCommand");
            Assert.True(menu.IsPresented);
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
