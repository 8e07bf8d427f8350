using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Ioc;
using RallaTec.BusinessCode;
using RallaTec.Helpers;
using RallaTec.Host;
using RallaTec.Models.Accounts;
using RallaTec.Models.Assessment;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Platform;
using RallaTec.Views.Classes;
using RallaTec.Views.Students;
using Xunit;

namespace RallaTec.Tests
{
    /// <summary>
    /// Job 6: a class's students: list, add, detail, edit, delete.
    /// </summary>
    public class ClassStudentsTests : TestApp
    {
        const string Add = "\uf067", Edit = "\uf303", Submit = "submiticon.png";

        readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 6);

        static T Call<T>(Func<IBusinessCode, Task<T>> call) => FormsPlatform.Invoke(() => call(SimpleIoc.Default.GetInstance<IBusinessCode>())).GetAwaiter().GetResult();

        static GetStudentByClassId[] StudentsOf(ClassModel c) => Call(b => b.GetStudentByClassIdApi(c.id)).data.ToArray();

        /// <summary>
        /// A class on the server, put there before the teacher signs in.
        /// </summary>
        ClassModel ServerClass(string name)
        {
            var login = Call(b => b.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }));
            FormsPlatform.Invoke(() => LocalStorage.GeneralAuthorizationToken = login.access_token);
            var model = new ClassModel { id = Guid.NewGuid().ToString(), name = name + " " + _tag, startDate = DateTime.Today };
            Call(b => b.AddClassesApi(model));
            return Call(b => b.GetAllClassesApi()).data.Single(c => c.id == model.id);
        }

        GetStudentByClassId ServerStudent(ClassModel c, string name)
        {
            Call(b => b.AddStudentApi(new AddStudentRequestModel { name = name, classId = c.id, email = name.Replace(' ', '.') + "@school.test", address = "1 Road", password = "1234" }));
            return StudentsOf(c).Single(s => s.name == name);
        }

        void OpenStudents(ClassModel c)
        {
            Driver.Tap(c.name + " (" + c.code + ")");
            Driver.Tap("Students");
            Assert.IsType<ClassStudentPage>(Page);
        }

        [Fact]
        public void ListShowsOnlyTheClassStudentsWithEmailAndPicture()
        {
            var shown = ServerClass("Shown");
            var other = ServerClass("Other");
            ServerStudent(shown, "Amy " + _tag);
            ServerStudent(other, "Ben " + _tag);
            SignInAsTeacher();

            OpenStudents(shown);
            var screen = Driver.Screen();
            Assert.Contains("Amy " + _tag, screen);
            Assert.Contains("Amy." + _tag + "@school.test", screen);
            Assert.DoesNotContain("Ben " + _tag, screen);
            Driver.Find("studentlistusericon.png");
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void AddedStudentIsListedAndSignsInWithTheClassCode()
        {
            var c = ServerClass("Joined");
            SignInAsTeacher();
            OpenStudents(c);

            Driver.Tap(Add);
            Assert.IsType<AddNewStudentPage>(Page);
            Driver.Type("Student Name", "Cleo " + _tag);
            Driver.Type("Email", "cleo" + _tag + "@school.test");
            Driver.Type("Address", "3 Lane");
            Driver.Tap(Submit);

            Assert.IsType<ClassStudentPage>(Page);
            Assert.Contains("Cleo " + _tag, Driver.Screen());
            var saved = StudentsOf(c).Single();
            Assert.Equal(c.name, saved.className);
            Assert.Equal("cleo" + _tag + "@school.test", saved.username);
            Assert.Empty(FormsPlatform.Errors);

            HostSetup.Start(Path.Combine(Path.GetTempPath(), "rallatec-tests", Guid.NewGuid().ToString()), BaseUri);
            Driver.Type("Please enter your name", "Cleo " + _tag);
            Driver.Type("Class Code", c.code);
            Driver.Tap("Login");
            Assert.IsType<StudentMainPage>(Page);
        }

        [Fact]
        public void SubmitWithoutNameClassOrEmailAlertsAndAddsNothing()
        {
            var c = ServerClass("Incomplete");
            SignInAsTeacher();
            OpenStudents(c);
            Driver.Tap(Add);
            UserDialogs.Shown.Clear();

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
            var c = ServerClass("Detailed");
            var student = ServerStudent(c, "Eve " + _tag);
            var assessment = new AssessmentModel { id = Guid.NewGuid().ToString(), name = "Quiz " + _tag, classId = c.id, examType = "Pdf", totalMarks = 10 };
            Call(b => b.AddAssessmentApi(assessment));
            var row = Call(b => b.GetAllStudentAssessmentApi(student.id)).data.Single();
            Call(b => b.UpdateStudentAssessmentApi(new UpdateStudentAssessmentRequestModel { id = row.id, assessmentStatus = 3, obtainedMarks = "7", totalMarks = 10 }));
            SignInAsTeacher();
            OpenStudents(c);

            Driver.Tap(student.name);
            Assert.IsType<StudentDetailPage>(Page);
            var detail = Driver.Screen();
            Assert.Contains(student.email, detail);
            Assert.Contains("1 Road", detail);
            Assert.Contains(c.name + " - " + assessment.name, detail);
            Assert.Contains("7/10", detail);

            Driver.Tap(Edit);
            Assert.IsType<AddNewStudentPage>(Page);
            Assert.Contains(student.email, Driver.Screen());
            Driver.Type("Student Name", "Eva " + _tag);
            Driver.Type("Address", "9 Hill");
            Driver.Tap(Submit);

            var saved = StudentsOf(c).Single();
            Assert.Equal("Eva " + _tag, saved.name);
            Assert.Equal("9 Hill", saved.address);
            Assert.Equal(c.name, saved.className);
            Assert.IsType<AllClassesPage>(Page);
            OpenStudents(c);
            Driver.Tap("Eva " + _tag);
            Assert.Contains("9 Hill", Driver.Screen());
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void SwipeDeletesAndDetailDeletesOnlyOnYes()
        {
            var c = ServerClass("Leaving");
            var swiped = ServerStudent(c, "Fay " + _tag);
            var confirmed = ServerStudent(c, "Gus " + _tag);
            SignInAsTeacher();
            OpenStudents(c);

            Driver.Swipe(swiped.name);
            Assert.DoesNotContain(swiped.name, Driver.Screen());
            Assert.DoesNotContain(StudentsOf(c), s => s.id == swiped.id);

            Driver.Tap(confirmed.name);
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
