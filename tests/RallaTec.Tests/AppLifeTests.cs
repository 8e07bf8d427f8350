using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using Acr.UserDialogs;
using RallaTec.Helpers;
using RallaTec.Host;
using RallaTec.Platform;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using RallaTec.Views.Students;
using Xamarin.Forms;
using Xunit;

namespace RallaTec.Tests
{
    public class AppLifeTests : TestApp
    {
        [Fact]
        public void ExamTimerAlertsAt15And5And1MinutesLeftWhileAnExamRuns()
        {
            void Tick(string examStarted, double minutesLeft)
            {
                FormsPlatform.Invoke(() =>
                {
                    LocalStorage.GeneralIsExamStarted = examStarted;
                    LocalStorage.GeneralExamEndTime = DateTime.Now.AddMinutes(minutesLeft).ToString();
                });
                FormsPlatform.RunTimers();
                FormsPlatform.WaitIdle();
            }
            Tick("True", 14.6);
            Tick("True", 10);
            Tick("True", 5.4);
            Tick("True", 1.2);
            Tick("True", 0.4);
            Tick("", 5);
            var messages = FormsPlatform.Alerts.Select(a => a.Message).ToList();
            Assert.Equal(new[] { "over in 15 minutes", "over in 5 minutes", "over in 1 minute" }, messages.Select(m => m.Substring(m.IndexOf("over"))));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void MinutesAwayDuringPdfAssessmentAreAddedAndSubmittedAsTimeAway()
        {
            var (code, studentId) = AddClassWithStudentAndPdf("Away class", "Ada Away");
            Driver.Type("Please enter your name", "Ada Away");
            Driver.Type("Class Code", code);
            Driver.Tap("Login");
            Assert.IsType<StudentAssessmentViewPage>(Page);
            for (int i = 0; i < 2; i++)
            {
                FormsPlatform.Invoke(App.SendSleep);
                // Two minutes away: the sleep stamp is moved back rather than waited for.
                FormsPlatform.Invoke(() => LocalStorage.GeneralPreviousTime = DateTime.Parse(LocalStorage.GeneralPreviousTime).AddMinutes(-2).ToString("O"));
                FormsPlatform.Invoke(App.SendResume);
                FormsPlatform.WaitIdle();
            }
            Assert.Equal(4, Math.Round(FormsPlatform.Invoke(() => double.Parse(LocalStorage.GeneralTotalTimeAway)), 2));

            UserDialogs.ConfirmAnswers.Enqueue(true);
            TapImage("submiticon.png");
            var submitted = Get("/StudentAssessment/GetAllStudentAssessment?studentId=" + studentId)["data"][0];
            Assert.Equal(2, (int)submitted["assessmentStatus"]);
            Assert.Equal(4, (int)submitted["timeAway"]);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void ExpiredTokenOnShowingAPageOrOnResumeSendsToLoginPage()
        {
            SignInAsTeacher();
            FormsPlatform.Invoke(App.SendSleep);
            FormsPlatform.Invoke(App.SendResume);
            FormsPlatform.WaitIdle();
            Assert.IsType<AllClassesPage>(Page);

            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddMinutes(-1)));
            var restarted = HostSetup.Start(FormsPlatform.DataFolder, BaseUri);
            Assert.Contains(FormsPlatform.Alerts, a => a.Title == "Login expired");
            Assert.IsType<LoginPage>(Page);
            Assert.Equal("", FormsPlatform.Invoke(() => LocalStorage.GeneralIsLogin + LocalStorage.GeneralAuthorizationToken));

            Driver.Type("Username or email", TeacherEmail);
            Driver.Type("Password", TeacherPassword);
            Driver.Tap("Login");
            Assert.IsType<AllClassesPage>(Page);
            FormsPlatform.Invoke(restarted.SendSleep);
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddMinutes(-1)));
            FormsPlatform.Invoke(restarted.SendResume);
            FormsPlatform.WaitIdle();
            Assert.IsType<LoginPage>(Page);
            Assert.Equal("", FormsPlatform.Invoke(() => LocalStorage.GeneralIsLogin + LocalStorage.GeneralUserRole));
            Assert.Empty(FormsPlatform.Errors);
        }

        static string Jwt(DateTimeOffset expires)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("{\"alg\":\"HS256\"}") + "." + Part("{\"exp\":" + expires.ToUnixTimeSeconds() + "}") + ".c2ln";
        }

        static readonly HttpClient Http = new HttpClient();
        static string _teacherToken;

        /// <summary>The web service as the teacher: a class, a student in it and a PDF assessment
        /// for the class. Returns the class code and the student's id.</summary>
        static (string Code, string StudentId) AddClassWithStudentAndPdf(string className, string student)
        {
            _teacherToken ??= (string)Post("/Account/Login", new { email = TeacherEmail, password = TeacherPassword })["access_token"];
            var classId = Guid.NewGuid().ToString();
            var code = (string)Post("/Class/AddClasses", new { id = classId, name = className })["data"]["code"];
            var studentId = (string)Post("/Student/AddStudent", new { name = student, classId })["data"]["id"];
            Post("/Assessment/AddAssessment", new
            {
                id = Guid.NewGuid().ToString(), name = "Pdf one", classId, examType = "Pdf", totalMarks = 10,
                assessmentFile = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n")), assessmentFileName = "one.pdf",
                startDate = DateTime.Today, endDate = DateTime.Today.AddDays(1)
            });
            return (code, studentId);
        }

        static JsonNode Post(string path, object body) => Send(new HttpRequestMessage(HttpMethod.Post, BaseUri + path) { Content = JsonContent.Create(body) });

        static JsonNode Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, BaseUri + path));

        static JsonNode Send(HttpRequestMessage request)
        {
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + _teacherToken);
            var response = Http.Send(request);
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, text);
            return JsonNode.Parse(text);
        }

        /// <summary>Taps the image of this file on the shown page, as the person would.</summary>
        static void TapImage(string file)
        {
            FormsPlatform.Invoke(() =>
            {
                IEnumerable<Element> Walk(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Walk));
                var image = Walk(Page).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == file);
                var tap = image.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tap, new object[] { image });
            });
            FormsPlatform.WaitIdle();
        }
    }
}
