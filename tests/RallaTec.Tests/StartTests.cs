/*
 * Checks app start-up: which page a fresh data folder shows, that a stored teacher session
 * survives a restart into the menu with the classes list, and how token expiry is judged.
 */
using RallaTec.Utilities;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    public class StartTests : TestApp
    {
        [Fact]
        public void WithoutSessionShowsStudentLoginThenTeacherLogin()
        {
            Assert.IsType<StudentLogin>(Page);
            Driver.Tap("Teacher login here");
            Assert.IsType<LoginPage>(Page);
        }

        [Fact]
        public void StoredTeacherSessionShowsMenuWithClasses()
        {
            SignInAsTeacher();
            var restarted = HostSetup.Start(Platform.FormsPlatform.DataFolder, BaseUri);
            Assert.IsType<MasterDetailPage>(restarted.MainPage);
            Assert.IsType<AllClassesPage>(Page);
        }

        [Fact]
        public void TokenExpiredAnswersTrueOnlyForExpiredToken()
        {
            // With no token stored, the check reports not expired. A token whose exp claim is a
            // minute past counts as expired; one an hour ahead does not.
            Assert.False(Utility.IsTokenExpired().Result);
            LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddMinutes(-1));
            Assert.True(Utility.IsTokenExpired().Result);
            LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddHours(1));
            Assert.False(Utility.IsTokenExpired().Result);
        }
    }
}
