using System;
using System.Text;
using RallaTec.Helpers;
using RallaTec.Host;
using RallaTec.Utilities;
using RallaTec.Views.Classes;
using RallaTec.Views.Login;
using Xamarin.Forms;
using Xunit;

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
        public void TokenAliveAnswersTrueOnlyForExpiredToken()
        {
            Assert.False(Utility.IsTokenAlive().Result);
            LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddMinutes(-1));
            Assert.True(Utility.IsTokenAlive().Result);
            LocalStorage.GeneralAuthorizationToken = Jwt(DateTimeOffset.UtcNow.AddHours(1));
            Assert.False(Utility.IsTokenAlive().Result);
        }

        static string Jwt(DateTimeOffset expires)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("{\"alg\":\"HS256\"}") + "." + Part("{\"exp\":" + expires.ToUnixTimeSeconds() + "}") + ".c2ln";
        }
    }
}
