global using System;
global using System.Linq;
global using Acr.UserDialogs;
global using RallaTec.Helpers;
global using RallaTec.Host;
global using RallaTec.Platform;
global using Xunit;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.AspNetCore.Builder;
using Plugin.Media;
using RallaTec.BusinessCode;
using RallaTec.Common;
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Server;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RallaTec.Tests
{
    /// <summary>
    /// One web service for the run, started in-process on a free loopback port, and a fresh app with
    /// an empty data folder for each test.
    /// </summary>
    public abstract class TestApp
    {
        public const string TeacherEmail = "teacher@example.com";
        public const string TeacherPassword = "teacher123";

        static readonly Lazy<string> Api = new Lazy<string>(() =>
        {
            WebApplication server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            return server.Urls.First() + "/api";
        });

        protected readonly App App;

        protected TestApp()
        {
            App = HostSetup.Start(Path.Combine(Path.GetTempPath(), "rallatec-tests", Guid.NewGuid().ToString()), Api.Value);
            UserDialogs.Shown.Clear();
            UserDialogs.ConfirmAnswers.Clear();
            UserDialogs.ActionSheetAnswers.Clear();
            CrossMedia.Pictures.Clear();
        }

        protected static string BaseUri => Api.Value;

        protected static Xamarin.Forms.Page Page => FormsPlatform.CurrentPage;

        protected void SignInAsTeacher()
        {
            Driver.Tap("Teacher login here");
            Driver.Type("Username or email", TeacherEmail);
            Driver.Type("Password", TeacherPassword);
            Driver.Tap("Login");
        }

        /// <summary>
        /// Waits up to 10 s for work a page starts without awaiting it (which WaitIdle cannot see).
        /// </summary>
        protected static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        // A tiny PDF and a 1x1 PNG.
        protected static readonly byte[] PdfBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");

        protected static readonly byte[] PngBytes = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        /// <summary>
        /// Runs a call of the app's web service code on the UI thread, as the app makes it, and gives its result.
        /// </summary>
        protected static T Call<T>(Func<IBusinessCode, Task<T>> call) => FormsPlatform.Invoke(() => call(SimpleIoc.Default.GetInstance<IBusinessCode>())).Result;

        /// <summary>
        /// The same for a call that gives nothing.
        /// </summary>
        protected static void Call(Func<IBusinessCode, Task> call) => FormsPlatform.Invoke(() => call(SimpleIoc.Default.GetInstance<IBusinessCode>())).Wait();

        /// <summary>
        /// An unsigned token of the JWT form that expires then.
        /// </summary>
        protected static string Jwt(DateTimeOffset expires)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("{\"alg\":\"HS256\"}") + "." + Part("{\"exp\":" + expires.ToUnixTimeSeconds() + "}") + ".c2ln";
        }

        /// <summary>
        /// Writes the bytes to a file of this name in the app's data folder and gives its path.
        /// </summary>
        protected static string TempFile(string name, byte[] bytes)
        {
            var path = Path.Combine(FormsPlatform.DataFolder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// A class put on the web service by the seeded teacher (signed in there, so the app's stored token
        /// is then the teacher's), taught by them or by no one; its name made unique. As the server then holds it.
        /// </summary>
        protected static ClassModel AddClass(string name, bool taught = false)
        {
            var login = Call(b => b.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }));
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = login.access_token);
            var id = Guid.NewGuid().ToString();
            Call(b => b.AddClassesApi(new ClassModel { id = id, name = name + " " + id.Substring(0, 6), teacherId = taught ? login.teacherId : null, startDate = new DateTime(2026, 2, 1) }));
            return Call(b => b.GetAllClassesApi()).data.Single(c => c.id == id);
        }

        /// <summary>
        /// A student put in the class (email First.Last@school.test, password "1234"), as the server then holds it.
        /// </summary>
        protected static GetStudentByClassId AddStudent(ClassModel inClass, string name, string profilePic = null)
        {
            var email = name.Replace(' ', '.') + "@school.test";
            Call(b => b.AddStudentApi(new AddStudentRequestModel
            {
                name = name, classId = inClass.id, email = email, username = email, password = "1234", address = "1 Main St",
                dob = new DateTime(2015, 3, 4), joinDate = new DateTime(2025, 9, 1), profilePic = profilePic, isActive = true
            }));
            return Call(b => b.GetStudentByClassIdApi(inClass.id)).data.Single(s => s.name == name);
        }

        /// <summary>
        /// A new class taught by the seeded teacher, with this one student in it.
        /// </summary>
        protected static (ClassModel Class, GetStudentByClassId Student) AddClassWithStudent(string student = "Ann Lee", string profilePic = null)
        {
            var added = AddClass("Class of " + student, taught: true);
            return (added, AddStudent(added, student, profilePic));
        }

        /// <summary>
        /// An assessment put on the class (a PDF one with PdfBytes as its file, an own exam with these
        /// questions); gives its id.
        /// </summary>
        protected static string AddAssessment(string classId, string name, string examType, int totalMarks, params ExamQuestion[] questions)
        {
            var id = Guid.NewGuid().ToString();
            var pdf = examType == AssessmentType.Pdf;
            Call(b => b.AddAssessmentApi(new AssessmentModel
            {
                id = id, name = name, classId = classId, examType = examType, totalMarks = totalMarks,
                assessmentFile = pdf ? Convert.ToBase64String(PdfBytes) : null, assessmentFileName = pdf ? "quiz.pdf" : null
            }));
            foreach (var question in questions)
            {
                question.assessmentID = id;
                Call(b => b.AddAssessmentQuestion(question));
            }
            return id;
        }

        protected static StudentAssessment StudentAssessmentRow(string studentId, string assessmentId) =>
            Call(b => b.GetAllStudentAssessmentApi(studentId)).data.Single(r => r.assesmentId == assessmentId);

        /// <summary>
        /// Signs the student in on the student login page by name and class code.
        /// </summary>
        protected static void SignInAsStudent(string classCode, string name = "Ann Lee")
        {
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = string.Empty);
            Driver.Type("Please enter your name", name);
            Driver.Type("Class Code", classCode);
            Driver.Tap("Login");
        }
    }
}
