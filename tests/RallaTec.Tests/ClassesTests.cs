/*
 * Exercises the teacher's class list, add form, detail and delete through the UI, checking each
 * change against the server list that OnServer reads. Rows are found by the "name (code)" label
 * that Row builds. A class whose name changes must therefore be looked up again, as the tests do
 * after saving.
 */
using RallaTec.Models.Class;
using RallaTec.Models.Teacher;
using RallaTec.Views.Classes;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    /// <summary>
    /// Job 5: the teacher's classes: list, add, detail, edit, delete.
    /// </summary>
    public class ClassesTests : TestApp
    {
        /// <summary>
        /// Icon glyphs, matched as tap targets by their text.
        /// </summary>
        const string Add = "\uf067", Back = "\uf104", Edit = "\uf303";

        readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Returns null once the class is gone from the server, which the delete test uses as its
        /// check.
        /// </summary>
        static ClassModel OnServer(string id) => Call(b => b.GetAllClassesApi()).data.SingleOrDefault(c => c.id == id);

        static string Row(ClassModel c) => c.name + " (" + c.code + ")";

        [Fact]
        public void ListShowsEachClassWithCodeAndTeacher()
        {
            var taught = AddClass("List taught", taught: true);
            var untaught = AddClass("List untaught");
            SignInAsTeacher();

            Assert.IsType<AllClassesPage>(Page);
            // Reads, on the UI thread, the second label in the Grid that holds the row's title
            // label; this depends on the teacher name being that label in the row layout.
            string TeacherShown(ClassModel c) => FormsPlatform.Invoke(() => ((Grid)Driver.Find(Row(c)).Parent).Children.OfType<Label>().ElementAt(1).Text);
            Assert.Equal("Demo Teacher", TeacherShown(taught));
            Assert.Equal("(Teacher not set)", TeacherShown(untaught));
            // The list loaded at sign-in is also kept in Constants.GetAllClassList, and both
            // classes must be in it.
            Assert.Contains(Constants.GetAllClassList, c => c.id == taught.id);
            Assert.Contains(Constants.GetAllClassList, c => c.id == untaught.id);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void AddedClassIsSavedThenUpdatedAndListedWithItsCode()
        {
            SignInAsTeacher();
            Driver.Tap(Add);
            Assert.IsType<AddNewClasses>(Page);
            Driver.Type("Class name", "Added " + _tag);
            Driver.Type("Teacher", "Demo Teacher");
            // The first SAVE adds the class, and the form stays open on it.
            Driver.Tap("SAVE");

            var added = Call(b => b.GetAllClassesApi()).data.Single(c => c.name == "Added " + _tag);
            Assert.Equal("Demo Teacher", added.teacherName);
            Assert.False(string.IsNullOrEmpty(added.code));

            // A second SAVE on the same form must update that class: the new name is stored under
            // the same id, and no row keeps the old name.
            Driver.Type("Class name", "Renamed " + _tag);
            Driver.Tap("SAVE");
            Assert.Equal("Renamed " + _tag, OnServer(added.id).name);
            Assert.DoesNotContain(Call(b => b.GetAllClassesApi()).data, c => c.name == "Added " + _tag);

            Driver.Tap(Back);
            Assert.IsType<AllClassesPage>(Page);
            Driver.Find(Row(OnServer(added.id)));
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void SaveWithoutNameAlertsAndAddsNothing()
        {
            SignInAsTeacher();
            // Counted before the dialog log is cleared and the form opened, so comparing the count
            // after SAVE shows that nothing was added.
            int before = Call(b => b.GetAllClassesApi()).data.Count;
            UserDialogs.Shown.Clear();
            Driver.Tap(Add);
            Driver.Tap("SAVE");

            Assert.Contains("alert: Please enter class name.", UserDialogs.Shown);
            Assert.IsType<AddNewClasses>(Page);
            Assert.Equal(before, Call(b => b.GetAllClassesApi()).data.Count);
        }

        [Fact]
        public void DetailShowsClassAndEditChangesNameAndTeacher()
        {
            var shown = AddClass("Edited", taught: true);
            // A second teacher is added through the API so the edit can pick it by name; the saved
            // teacherId must then equal its id.
            var other = new TeacherModel { id = Guid.NewGuid().ToString(), name = "Other " + _tag, email = _tag + "@school.test" };
            Call(b => b.AddTeacherApi(other));
            SignInAsTeacher();

            Driver.Tap(Row(shown));
            Assert.IsType<ClassDetailPage>(Page);
            var detail = Driver.Screen();
            Assert.Contains(shown.name, detail);
            Assert.Contains(shown.code, detail);
            // The start date appears in the current culture's short date form.
            Assert.Contains(shown.startDate.ToString("d"), detail);
            Assert.Contains("Demo Teacher", detail);

            Driver.Tap(Edit);
            Assert.IsType<AddNewClasses>(Page);
            Assert.Contains("Demo Teacher", Driver.Screen());
            Driver.Type("Class name", "Changed " + _tag);
            Driver.Type("Teacher", other.name);
            Driver.Tap("SAVE");

            var saved = OnServer(shown.id);
            Assert.Equal("Changed " + _tag, saved.name);
            Assert.Equal(other.id, saved.teacherId);
            // Back twice: the edit form returns to the detail page, and the detail page to the
            // list.
            Driver.Tap(Back);
            Driver.Tap(Back);
            Assert.IsType<AllClassesPage>(Page);
            Driver.Find("Changed " + _tag + " (" + shown.code + ")");
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void SwipeDeletesAndDetailDeletesOnlyOnYes()
        {
            var swiped = AddClass("Swiped");
            var kept = AddClass("Confirmed");
            SignInAsTeacher();

            Driver.Swipe(Row(swiped));
            Assert.Null(OnServer(swiped.id));
            Assert.DoesNotContain(Row(swiped), Driver.Screen());

            Driver.Tap(Row(kept));
            // With false answered, nothing is deleted: the detail page stays and the class is
            // still on the server.
            UserDialogs.ConfirmAnswers.Enqueue(false);
            Driver.Tap("Delete");
            Assert.IsType<ClassDetailPage>(Page);
            Assert.NotNull(OnServer(kept.id));

            UserDialogs.ConfirmAnswers.Enqueue(true);
            Driver.Tap("Delete");
            Assert.IsType<AllClassesPage>(Page);
            Assert.Null(OnServer(kept.id));
            Assert.DoesNotContain(Row(kept), Driver.Screen());
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
