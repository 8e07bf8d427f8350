/*
 * Drives a class's student screens through the UI driver and checks each step against both the
 * screen and the server rows that StudentsOf reads back. Each test seeds its classes and students
 * through the API before signing in. Names carry the per-instance tag, so rows left on the same
 * server by other tests are not mistaken for these. Most tests end by requiring
 * FormsPlatform.Errors to be empty, so a page that throws while rendering fails the test even when
 * every assertion passed.
 */
using System.IO;
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Views.Classes;
using RallaTec.Views.Students;

namespace RallaTec.Tests
{
    /// <summary>
    /// Job 6: a class's students: list, add, detail, edit, delete.
    /// </summary>
    public class ClassStudentsTests : TestApp
    {
        /// <summary>
        /// The first two are icon glyphs, matched as tap targets by their text; the third is the
        /// image file name of the submit button.
        /// </summary>
        const string Add = "\uf067", Edit = "\uf303", Submit = "submiticon.png";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets six fresh hex characters
        /// taken from the 32-digit "N" form of a GUID.
        /// </summary>
        readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Reads the students from the server, not from the page, so assertions see what was saved;
        /// ToArray fixes the result at the moment of the call.
        /// </summary>
        static GetStudentByClassId[] StudentsOf(ClassModel c) => Call(b => b.GetStudentByClassIdApi(c.id)).data.ToArray();

        void OpenStudents(ClassModel c)
        {
            // Class rows are labelled "name (code)"; tapping one opens the class detail, whose
            // Students entry leads to the list page asserted below.
            Driver.Tap(c.name + " (" + c.code + ")");
            Driver.Tap("Students");
            Assert.IsType<ClassStudentPage>(Page);
        }

        [Fact]
        public void ListShowsOnlyTheClassStudentsWithEmailAndPicture()
        {
            var shown = AddClass("Shown");
            var other = AddClass("Other");
            AddStudent(shown, "Amy " + _tag);
            AddStudent(other, "Ben " + _tag);
            SignInAsTeacher();

            OpenStudents(shown);
            var screen = Driver.Screen();
            // The student of the opened class must appear with its email, while the one seeded in
            // the other class must not.
            Assert.Contains("Amy " + _tag, screen);
            Assert.Contains("Amy." + _tag + "@school.test", screen);
            Assert.DoesNotContain("Ben " + _tag, screen);
            Driver.Find("studentlistusericon.png");
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void AddedStudentIsListedAndSignsInWithTheClassCode()
        {
            var c = AddClass("Joined");
            SignInAsTeacher();
            OpenStudents(c);

            Driver.Tap(Add);
            Assert.IsType<AddNewStudentPage>(Page);
            Driver.Type("Student Name", "Cleo " + _tag);
            Driver.Type("Email", "cleo" + _tag + "@school.test");
            Driver.Type("Address", "3 Lane");
            Driver.Type("Date Of Birth", "2012-05-17");
            Driver.Type("Date joined", "2026-09-01");
            Driver.Type("Note", "Likes art");
            Driver.Tap(Submit);

            // Submitting returns to the class student list, and Single then requires exactly one
            // student in the class, so a duplicate save fails here.
            Assert.IsType<ClassStudentPage>(Page);
            Assert.Contains("Cleo " + _tag, Driver.Screen());
            var saved = StudentsOf(c).Single();
            Assert.Equal(c.name, saved.className);
            Assert.Equal("cleo" + _tag + "@school.test", saved.username);
            // The typed yyyy-MM-dd strings must come back as these dates, which checks the form's
            // date parsing end to end.
            Assert.Equal(new DateTime(2012, 5, 17), saved.dob);
            Assert.Equal(new DateTime(2026, 9, 1), saved.joinDate);
            Assert.Equal("Likes art", saved.note);
            // No password that the code knows signs the new student in.
            Assert.ThrowsAny<Exception>(() => Call(b => b.LoginApi(new LoginRequestModel { email = saved.email, password = "1234" })));
            Assert.Empty(FormsPlatform.Errors);

            // Starts the app again on a fresh, empty temp data folder, so no stored teacher
            // session carries over and the student must sign in from scratch with the class code.
            HostSetup.Start(Path.Combine(Path.GetTempPath(), "rallatec-tests", Guid.NewGuid().ToString()), BaseUri);
            SignInAsStudent(c.code, "Cleo " + _tag);
            Assert.IsType<StudentMainPage>(Page);
        }

        [Fact]
        public void SubmitWithoutNameClassOrEmailAlertsAndAddsNothing()
        {
            var c = AddClass("Incomplete");
            SignInAsTeacher();
            OpenStudents(c);
            Driver.Tap(Add);
            // Cleared after the form opens, so the assertion below counts only the alerts raised
            // by the three submits.
            UserDialogs.Shown.Clear();

            // Three submits, each with one more field filled: first nothing, then a name but a
            // cleared class name, then name and class but no email; each must raise exactly one
            // alert, for the first missing field.
            Driver.Tap(Submit);
            Driver.Type("Student Name", "Dan " + _tag);
            Driver.Type("Class Name", "");
            Driver.Tap(Submit);
            Driver.Type("Class Name", c.name);
            Driver.Tap(Submit);

            Assert.Equal(new[] { "alert: Please enter student name.", "alert: Please enter class name.", "alert: Please enter email." },
                UserDialogs.Shown.Where(line => line.StartsWith("alert")));
            Assert.IsType<AddNewStudentPage>(Page);
            Assert.Empty(StudentsOf(c));
        }

        [Fact]
        public void DetailShowsStudentAndAssessmentsAndEditIsSaved()
        {
            var c = AddClass("Detailed");
            var student = AddStudent(c, "Eve " + _tag);
            var assessment = new AssessmentModel { id = Guid.NewGuid().ToString(), name = "Quiz " + _tag, classId = c.id, examType = "Pdf", totalMarks = 10 };
            Call(b => b.AddAssessmentApi(assessment));
            // Adding the assessment is expected to have given the student exactly one row; that
            // row is then updated with 7 of 10 marks, so the detail can show "7/10".
            var row = Call(b => b.GetAllStudentAssessmentApi(student.id)).data.Single();
            Call(b => b.UpdateStudentAssessmentApi(new UpdateStudentAssessmentRequestModel { id = row.id, assessmentStatus = 3, obtainedMarks = "7", totalMarks = 10 }));
            SignInAsTeacher();
            OpenStudents(c);

            Driver.Tap(student.name);
            Assert.IsType<StudentDetailPage>(Page);
            var detail = Driver.Screen();
            Assert.Contains(student.email, detail);
            Assert.Contains("1 Main St", detail);
            Assert.Contains(c.name + " - " + assessment.name, detail);
            Assert.Contains("7/10", detail);

            Driver.Tap(Edit);
            Assert.IsType<AddNewStudentPage>(Page);
            Assert.Contains(student.email, Driver.Screen());
            Driver.Type("Student Name", "Eva " + _tag);
            Driver.Type("Address", "9 Hill");
            // Today is what the join-date picker shows before it is opened.
            Driver.Type("Date joined", DateTime.Today.ToString("yyyy-MM-dd"));
            Driver.Tap(Submit);

            var saved = StudentsOf(c).Single();
            Assert.Equal("Eva " + _tag, saved.name);
            Assert.Equal("9 Hill", saved.address);
            Assert.Equal(DateTime.Today, saved.joinDate);
            Assert.Equal(c.name, saved.className);
            // After an edit is saved, the app goes to the class list, not back to the students, so
            // the students page is reopened to check the saved address.
            Assert.IsType<AllClassesPage>(Page);
            OpenStudents(c);
            Driver.Tap("Eva " + _tag);
            Assert.Contains("9 Hill", Driver.Screen());
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void SwipeDeletesAndDetailDeletesOnlyOnYes()
        {
            var c = AddClass("Leaving");
            var swiped = AddStudent(c, "Fay " + _tag);
            var confirmed = AddStudent(c, "Gus " + _tag);
            SignInAsTeacher();
            OpenStudents(c);

            // A swipe deletes at once with no confirm; the taps that follow check that Delete on
            // the detail page asks first.
            Driver.Swipe(swiped.name);
            Assert.DoesNotContain(swiped.name, Driver.Screen());
            Assert.DoesNotContain(StudentsOf(c), s => s.id == swiped.id);

            Driver.Tap(confirmed.name);
            // Queued answers feed the next confirm dialog; false keeps the student and leaves the
            // detail page open.
            UserDialogs.ConfirmAnswers.Enqueue(false);
            Driver.Tap("Delete");
            Assert.IsType<StudentDetailPage>(Page);
            Assert.Contains(StudentsOf(c), s => s.id == confirmed.id);

            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.Tap("Delete");
            Assert.IsType<ClassStudentPage>(Page);
            Assert.Empty(StudentsOf(c));
            Assert.DoesNotContain(confirmed.name, Driver.Screen());
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
