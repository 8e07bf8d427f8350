/*
 * Tests the teacher management screens (list, add, detail, edit and delete), checking each time
 * the record the server holds through the app's own service calls. Each test starts from
 * SignInAndOpenTeachers, which first creates a class so the add and edit forms can pick it. It
 * also clears recorded dialogs, so alert checks see only that test's alerts.
 */
using RallaTec.Models.Class;
using RallaTec.Models.Teacher;
using RallaTec.Views.Teachers;

namespace RallaTec.Tests
{
    public class TeachersTests : TestApp
    {
        /// <summary>
        /// These are the glyph texts of the menu, add and edit buttons, which the driver taps by
        /// text.
        /// </summary>
        const string Menu = "\uf0c9", Add = "\uf067", Edit = "\uf303";

        /// <summary>
        /// Signs in, puts a new class on the server, reloads the classes (they feed the class picker)
        /// and opens the teachers list from the menu.
        /// </summary>
        ClassModel SignInAndOpenTeachers()
        {
            SignInAsTeacher();
            var added = AddClass("T");
            Driver.Tap(Menu);
            Driver.Tap("Classes");
            Driver.Tap(Menu);
            Driver.Tap("Teachers");
            Assert.IsType<AllTeachersPage>(Page);
            // Drops the alerts raised during sign-in, so tests that compare the full alert list
            // see only their own.
            UserDialogs.Shown.Clear();
            return added;
        }

        /// <summary>
        /// Gives the teacher with this id as the server lists it, or null once it has been deleted.
        /// </summary>
        TeacherModel OnServer(string id) => Call(b => b.GetTeachersApi()).data.SingleOrDefault(t => t.id == id);

        TeacherModel PutTeacher(ClassModel inClass)
        {
            // A six-character tag keeps names and emails unique across tests that share the one
            // server.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            var teacher = new TeacherModel { id = Guid.NewGuid().ToString(), name = "Teacher " + tag, email = tag + "@school.com", classId = inClass.id, className = inClass.name, joinDate = new DateTime(2022, 1, 10), note = "Maths" };
            Call(b => b.AddTeacherApi(teacher));
            return teacher;
        }

        [Fact]
        public void ListShowsEachTeacherWithEmailAndClass()
        {
            var inClass = SignInAndOpenTeachers();
            var teacher = PutTeacher(inClass);
            // The list is opened again so it reloads and includes the teacher just put on the
            // server.
            Driver.Tap(Menu);
            Driver.Tap("Teachers");
            var screen = Driver.Screen();
            Assert.Contains(teacher.name + " (" + teacher.email + ")", screen);
            Assert.Contains(inClass.name, screen);
            Assert.Contains("Demo Teacher (" + TeacherEmail + ")", screen);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void AddSendsNameEmailClassAndJoinDate()
        {
            var inClass = SignInAndOpenTeachers();
            Driver.Tap(Add);
            Assert.IsType<AddNewTeacherPage>(Page);
            Driver.Type("Teacher Name", "Ann Added");
            Driver.Type("Email", "ann.added@school.academy");
            Driver.Type("Class", inClass.name);
            Driver.Type("Date joined", "2024-03-05");
            Driver.Type("Note", "Art");
            var form = Driver.Screen();
            Assert.Contains(inClass.name, form);
            // The ISO date that was typed shows back in month/day/year form.
            Assert.Contains("03/05/2024", form);
            Driver.Tap("SAVE");

            Assert.IsType<AllTeachersPage>(Page);
            Assert.Contains("Ann Added (ann.added@school.academy)", Driver.Screen());
            var saved = Call(b => b.GetTeachersApi()).data.Single(t => t.email == "ann.added@school.academy");
            Assert.Equal(inClass.id, saved.classId);
            Assert.Equal(inClass.name, saved.className);
            Assert.Equal(new DateTime(2024, 3, 5), saved.joinDate?.Date);
            Assert.Equal("Art", saved.note);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void DetailShowsTeacherAndEditUpdatesServer()
        {
            var inClass = SignInAndOpenTeachers();
            var teacher = PutTeacher(inClass);
            Driver.Tap(Menu);
            Driver.Tap("Teachers");
            Driver.Tap(teacher.name);
            Assert.IsType<TeacherDetailPage>(Page);
            var detail = Driver.Screen();
            // The detail page lists the fields PutTeacher set; the join date is checked in the
            // current culture's short form.
            foreach (var shown in new[] { "Teacher", teacher.name, teacher.email, inClass.name, new DateTime(2022, 1, 10).ToString("d"), "Maths", "No" })
            {
                Assert.Contains(shown, detail);
            }

            Driver.Tap(Edit);
            Assert.IsType<AddNewTeacherPage>(Page);
            var form = Driver.Screen();
            Assert.Contains(inClass.name, form);
            // The edit form starts filled from the teacher, with its date in month/day/year form.
            Assert.Contains("01/10/2022", form);
            Driver.Type("Teacher Name", teacher.name + " Edited");
            Driver.Type("Date joined", "2023-09-01");
            Driver.Tap("SAVE");

            Assert.IsType<TeacherDetailPage>(Page);
            var saved = OnServer(teacher.id);
            Assert.Equal(teacher.name + " Edited", saved.name);
            Assert.Equal(inClass.id, saved.classId);
            Assert.Equal(new DateTime(2023, 9, 1), saved.joinDate?.Date);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void SwipeDeletesAndDetailDeleteAsksFirst()
        {
            var inClass = SignInAndOpenTeachers();
            var swiped = PutTeacher(inClass);
            var detailed = PutTeacher(inClass);
            // Making the detailed teacher the class's teacher lets the last check show that
            // deleting them clears the class's teacherId.
            Call(b => b.UpdateClassesApi(new ClassModel { id = inClass.id, teacherId = detailed.id }));
            Driver.Tap(Menu);
            Driver.Tap("Teachers");

            // A swipe deletes at once, with no confirmation.
            Driver.Swipe(swiped.name);
            Assert.DoesNotContain(swiped.name, Driver.Screen());
            Assert.Null(OnServer(swiped.id));

            Driver.Tap(detailed.name);
            // With no confirm answer queued, the first delete is refused and the teacher stays,
            // both on the page and on the server.
            Driver.Tap("Delete");
            Assert.IsType<TeacherDetailPage>(Page);
            Assert.NotNull(OnServer(detailed.id));

            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.Tap("Delete");
            Assert.IsType<AllTeachersPage>(Page);
            Assert.DoesNotContain(detailed.name, Driver.Screen());
            Assert.Null(OnServer(detailed.id));
            Assert.Null(Call(b => b.GetAllClassesApi()).data.Single(c => c.id == inClass.id).teacherId);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void SaveRefusesMissingNameMissingEmailAndBadEmail()
        {
            SignInAndOpenTeachers();
            Driver.Tap(Add);
            // Three saves, each fixing the previous problem in turn (no name, then no email, then
            // an email the form rejects), must raise their three alerts in that order.
            Driver.Tap("SAVE");
            Driver.Type("Teacher Name", "Bad Email");
            Driver.Tap("SAVE");
            Driver.Type("Email", "bad.email@school");
            Driver.Tap("SAVE");

            Assert.Equal(new[] { "alert: Please enter teacher name.", "alert: Please enter email address.", "alert: Please enter a valid email" },
                UserDialogs.Shown.Where(line => line.StartsWith("alert")));
            Assert.IsType<AddNewTeacherPage>(Page);
            // None of the refused saves reached the server.
            Assert.DoesNotContain(Call(b => b.GetTeachersApi()).data, t => t.name == "Bad Email");
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
