/*
 * Three end-to-end tests drive the running app through TestApp's FormsPlatform and Driver: the
 * exam timer's countdown alerts, time away counted across sleep and resume during a PDF
 * assessment, and an expired login token caught on restart and on resume. The tests set state
 * directly in LocalStorage inside FormsPlatform.Invoke. They read results from the recorded
 * alerts, the current Page and the web service through Call. Each test ends by checking that
 * FormsPlatform.Errors stayed empty.
 */
using RallaTec.Common;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using RallaTec.Views.Students;

namespace RallaTec.Tests
{
    public class AppLifeTests : TestApp
    {
        [Fact]
        public void ExamTimerAlertsAt15And5And1MinutesLeftWhileAnExamRuns()
        {
            // One timer tick sets the exam flag and an end time minutesLeft from now. It then
            // fires the app's timers once and waits until the work they start, such as alerts, has
            // finished.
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
            // The expected outcome per tick: 14.6 gives the 15-minute alert, 10 gives none, 5.4
            // the 5-minute one, 1.2 the 1-minute one, and 0.4 no second 1-minute alert. An empty
            // flag with 5 left gives none, so there are exactly three alerts.
            Tick("True", 14.6);
            Tick("True", 10);
            Tick("True", 5.4);
            Tick("True", 1.2);
            Tick("True", 0.4);
            Tick("", 5);
            var messages = FormsPlatform.Alerts.Select(a => a.Message).ToList();
            // Only the text from "over" onward is compared, so the wording before it can change
            // without breaking the test.
            Assert.Equal(new[] { "over in 15 minutes", "over in 5 minutes", "over in 1 minute" }, messages.Select(m => m.Substring(m.IndexOf("over"))));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void MinutesAwayDuringPdfAssessmentAreAddedAndSubmittedAsTimeAway()
        {
            var (inClass, student) = AddClassWithStudent();
            AddAssessment(inClass.id, "Pdf one", AssessmentType.Pdf, 10);
            SignInAsStudent(inClass.code);
            Assert.IsType<StudentAssessmentViewPage>(Page);
            // Each pass is one absence: sleep, move the stored sleep time two minutes earlier,
            // then resume.
            for (int i = 0; i < 2; i++)
            {
                FormsPlatform.Invoke(App.SendSleep);
                // Two minutes away: the sleep stamp is moved back rather than waited for.
                FormsPlatform.Invoke(() => LocalStorage.GeneralPreviousTime = DateTime.Parse(LocalStorage.GeneralPreviousTime).AddMinutes(-2).ToString("O"));
                FormsPlatform.Invoke(App.SendResume);
                FormsPlatform.WaitIdle();
            }
            // Two absences of two minutes each add up to 4. Rounding to two places absorbs the
            // real time that passes between the sleep and resume calls.
            Assert.Equal(4, Math.Round(FormsPlatform.Invoke(() => double.Parse(LocalStorage.GeneralTotalTimeAway)), 2));

            // The queued true answers the submit confirmation, so the tap below actually submits.
            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.TapIcon("submiticon.png");
            var submitted = Call(b => b.GetAllStudentAssessmentApi(student.id)).data[0];
            // After submission the server holds status 2, and it receives the whole 4 minutes as
            // timeAway.
            Assert.Equal(2, (int)submitted.assessmentStatus);
            Assert.Equal(4, submitted.timeAway);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void ExpiredTokenOnShowingAPageOrOnResumeSendsToLoginPage()
        {
            SignInAsTeacher();
            // With a valid token, a sleep and resume must leave the teacher on the classes page.
            FormsPlatform.Invoke(App.SendSleep);
            FormsPlatform.Invoke(App.SendResume);
            FormsPlatform.WaitIdle();
            Assert.IsType<AllClassesPage>(Page);

            // The stored token has expired a minute ago, and the app is started again on the same
            // data folder. That way the stored login is read back at startup and found expired.
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddMinutes(-1)));
            var restarted = HostSetup.Start(FormsPlatform.DataFolder, BaseUri);
            Assert.Contains(FormsPlatform.Alerts, a => a.Title == "Login expired");
            Assert.IsType<LoginPage>(Page);
            // Both values are joined and compared with "", which checks that the login flag and
            // the token were both cleared.
            Assert.Equal("", FormsPlatform.Invoke(() => LocalStorage.GeneralIsLogin + LocalStorage.GeneralAuthorizationToken));

            Driver.Type("Username or email", TeacherEmail);
            Driver.Type("Password", TeacherPassword);
            Driver.Tap("Login");
            Assert.IsType<AllClassesPage>(Page);
            // The restarted app is the one that now receives sleep and resume.
            FormsPlatform.Invoke(restarted.SendSleep);
            // This time the token expires while the app sleeps, so only the check on resume can
            // catch it.
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddMinutes(-1)));
            FormsPlatform.Invoke(restarted.SendResume);
            FormsPlatform.WaitIdle();
            Assert.IsType<LoginPage>(Page);
            // The login flag and the role must both be empty after the forced logout.
            Assert.Equal("", FormsPlatform.Invoke(() => LocalStorage.GeneralIsLogin + LocalStorage.GeneralUserRole));
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
