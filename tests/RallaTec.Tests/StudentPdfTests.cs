/*
 * Covers PDF assessments for a student: opening and submitting with time away counted across a
 * sleep and resume, refusing the submit confirmation, and writing a locally stored assessment to
 * the app's database and reading it back.
 */
using System.IO;
using RallaTec.BusinessCode;
using RallaTec.Common;
using RallaTec.Models.Sqlite;
using RallaTec.ViewModels.Students;
using RallaTec.Views.Students;

namespace RallaTec.Tests
{
    public class StudentPdfTests : TestApp
    {
        [Fact]
        public void StudentOpensPdfAndSubmitsItWithTimeAway()
        {
            var (inClass, student) = AddClassWithStudent();
            AddAssessment(inClass.id, "Pdf Quiz", AssessmentType.Pdf, 10);
            SignInAsStudent(inClass.code);

            // The New assessment opens at once, its file in the viewer.
            Assert.IsType<StudentAssessmentViewPage>(Page);
            Driver.Find("Pdf Quiz");
            Assert.Equal(PdfBytes, ((MemoryStream)((StudentAssessmentPageVM)Page.BindingContext).PdfDocumentStream).ToArray());
            // The sleep, then the stored previous time set three minutes back, then the resume,
            // are what lead the server to record a time away of 3.
            FormsPlatform.Invoke(App.SendSleep);
            FormsPlatform.Invoke(() => LocalStorage.GeneralPreviousTime = DateTime.Now.AddMinutes(-3).ToString("O"));
            FormsPlatform.Invoke(App.SendResume);
            // Queues a yes for the submit confirmation; without it the confirmation is refused, as
            // the second test relies on.
            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.TapIcon("submiticon.png");

            Assert.IsType<StudentMainPage>(Page);
            Driver.Find("(submitted - pending score)");
            var row = Call(b => b.GetAllStudentAssessmentApi(student.id)).data.Single();
            Assert.Equal(StudentAssessmentStatus.Submitted, row.assessmentStatus);
            Assert.Equal(3, row.timeAway);
            Assert.Equal(PdfBytes, Call(b => b.GetStudentAssessmentFile(row.id)));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void RefusedConfirmKeepsThePageAndItsDatabaseReadsBack()
        {
            var (inClass, student) = AddClassWithStudent();
            AddAssessment(inClass.id, "Pdf Quiz", AssessmentType.Pdf, 10);
            SignInAsStudent(inClass.code);

            // No confirm answer is queued, so the dialog is refused: the page stays and the row is
            // still New.
            Driver.TapIcon("submiticon.png");
            Assert.IsType<StudentAssessmentViewPage>(Page);
            Assert.Equal(StudentAssessmentStatus.New, Call(b => b.GetAllStudentAssessmentApi(student.id)).data.Single().assessmentStatus);

            // The database is built on the UI thread, and the added row's bytes must read back
            // unchanged.
            var database = FormsPlatform.Invoke(() => new IxbebexDatabase());
            database.AddLocalAssessment(new LocalAssessmentModel { AssessmentId = 7, AssessmentStream = PdfBytes });
            Assert.Equal(PdfBytes, database.GetLocalAssessments().Single(l => l.AssessmentId == 7).AssessmentStream);
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
