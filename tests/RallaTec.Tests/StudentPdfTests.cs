using System;
using System.IO;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Ioc;
using RallaTec.BusinessCode;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Host;
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Models.Class;
using RallaTec.Models.Sqlite;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Platform;
using RallaTec.ViewModels.Students;
using RallaTec.Views.Students;
using Xunit;

namespace RallaTec.Tests
{
    public class StudentPdfTests : TestApp
    {
        [Fact]
        public void StudentOpensPdfAndSubmitsItWithTimeAway()
        {
            var (code, studentId) = Seed.ClassWithStudent();
            Seed.Assessment("Pdf Quiz", AssessmentType.Pdf);
            Seed.StudentSignsIn(code);

            // The New assessment opens at once, its file in the viewer.
            Assert.IsType<StudentAssessmentViewPage>(Page);
            Driver.Find("Pdf Quiz");
            Assert.Equal(Seed.PdfBytes, ((MemoryStream)((StudentAssessmentPageVM)Page.BindingContext).PdfDocumentStream).ToArray());
            FormsPlatform.Invoke(App.SendSleep);
            FormsPlatform.Invoke(() => LocalStorage.GeneralPreviousTime = DateTime.Now.AddMinutes(-3).ToString("O"));
            FormsPlatform.Invoke(App.SendResume);
            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.TapIcon("submiticon.png");

            Assert.IsType<StudentMainPage>(Page);
            Driver.Find("(submitted - pending score)");
            var row = Seed.Code.GetAllStudentAssessmentApi(studentId).Result.data.Single();
            Assert.Equal(StudentAssessmentStatus.Submitted, row.assessmentStatus);
            Assert.Equal(3, row.timeAway);
            Assert.Equal(Seed.PdfBytes, Seed.Code.GetStudentAssessmentFile(row.id).Result);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void RefusedConfirmKeepsThePageAndItsDatabaseReadsBack()
        {
            var (code, studentId) = Seed.ClassWithStudent();
            Seed.Assessment("Pdf Quiz", AssessmentType.Pdf);
            Seed.StudentSignsIn(code);

            Driver.TapIcon("submiticon.png");
            Assert.IsType<StudentAssessmentViewPage>(Page);
            Assert.Equal(StudentAssessmentStatus.New, Seed.Code.GetAllStudentAssessmentApi(studentId).Result.data.Single().assessmentStatus);

            var database = FormsPlatform.Invoke(() => new IxbebexDatabase());
            database.AddLogfile(new LocalAssessmentModel { AssessmentId = 7, AssessmentStream = Seed.PdfBytes });
            Assert.Equal(Seed.PdfBytes, database.GetLogFiles().Single(l => l.AssessmentId == 7).AssessmentStream);
            Assert.Empty(FormsPlatform.Errors);
        }
    }

    /// <summary>
    /// Data set up as the teacher would, through the web service.
    /// </summary>
    static class Seed
    {
        public const string Student = "Ann Lee";

        public static readonly byte[] PdfBytes = Encoding.ASCII.GetBytes(
            "%PDF-1.4\n1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n2 0 obj\n<< /Type /Pages /Kids [3 0 R] /Count 1 >>\nendobj\n"
            + "3 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] >>\nendobj\nxref\n0 4\n0000000000 65535 f \n"
            + "0000000009 00000 n \n0000000058 00000 n \n0000000115 00000 n \ntrailer\n<< /Size 4 /Root 1 0 R >>\nstartxref\n186\n%%EOF\n");

        public static IBusinessCode Code => SimpleIoc.Default.GetInstance<IBusinessCode>();

        static string _classId;

        public static string ClassName { get; private set; }

        /// <summary>
        /// Signs the teacher in and adds a class with one student; gives the class code.
        /// </summary>
        public static (string code, string studentId) ClassWithStudent()
        {
            var login = Code.LoginApi(new LoginRequestModel { email = TestApp.TeacherEmail, password = TestApp.TeacherPassword }).Result;
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = login.access_token);
            _classId = Guid.NewGuid().ToString();
            ClassName = "Class " + _classId.Substring(0, 4);
            Code.AddClassesApi(new ClassModel { id = _classId, name = ClassName, teacherId = login.teacherId, startDate = DateTime.Today }).Wait();
            Code.AddStudentApi(new AddStudentRequestModel { name = Student, classId = _classId, isActive = true }).Wait();
            var code = Code.GetAllClassesApi().Result.data.Single(c => c.id == _classId).code;
            return (code, Code.GetStudentByClassIdApi(_classId).Result.data.Single().id);
        }

        /// <summary>
        /// Adds an assessment to the last class and gives its id; a PDF one carries PdfBytes.
        /// </summary>
        public static string Assessment(string name, string examType)
        {
            var id = Guid.NewGuid().ToString();
            Code.AddAssessmentApi(new AssessmentModel
            {
                id = id, name = name, classId = _classId, examType = examType, totalMarks = examType == AssessmentType.Pdf ? 10 : 6,
                assessmentFile = examType == AssessmentType.Pdf ? Convert.ToBase64String(PdfBytes) : null, assessmentFileName = "quiz.pdf",
            }).Wait();
            return id;
        }

        public static StudentAssessment Row(string studentId, string assessmentId)
        {
            return Code.GetAllStudentAssessmentApi(studentId).Result.data.Single(r => r.assesmentId == assessmentId);
        }

        public static void StudentSignsIn(string code)
        {
            Driver.Type("Please enter your name", Student);
            Driver.Type("Class Code", code);
            Driver.Tap("Login");
        }
    }
}
