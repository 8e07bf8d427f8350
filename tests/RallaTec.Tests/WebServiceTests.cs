/*
 * Drives the web API end to end: a teacher login whose token authorizes adding and listing a
 * class, and refusal of a wrong password or a tokenless request.
 */
using System.Net.Http;
using RallaTec.Models.Accounts;
using RallaTec.Models.Class;

namespace RallaTec.Tests
{
    public class WebServiceTests : TestApp
    {
        [Fact]
        public void TeacherSignsInAddsClassAndListsItWithCode()
        {
            var login = Call(b => b.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }));
            Assert.Equal("T", login.userType);
            // Later calls authenticate with this stored token.
            LocalStorage.GeneralAuthorizationToken = login.access_token;
            // A fresh Guid id lets Single pick out just this class.
            var added = new ClassModel { id = Guid.NewGuid().ToString(), name = "Web 1", teacherId = login.teacherId, startDate = DateTime.Today };
            Call(b => b.AddClassesApi(added));
            var listed = Call(b => b.GetAllClassesApi()).data.Single(c => c.id == added.id);
            Assert.Equal("Web 1", listed.name);
            // The code is left unset above, so the service must assign it.
            Assert.False(string.IsNullOrEmpty(listed.code));
        }

        [Fact]
        public void WrongPasswordAndMissingTokenAreRefused()
        {
            var wrong = Assert.Throws<AggregateException>(() => Call(b => b.LoginApi(new LoginRequestModel { email = TeacherEmail, password = "wrong" })));
            Assert.IsType<ApplicationException>(wrong.InnerException);
            // A bare HttpClient sends no token, so 401 is expected.
            var anonymous = new HttpClient().GetAsync(BaseUri + "/Class/GetAllClasses").Result;
            Assert.Equal(401, (int)anonymous.StatusCode);
        }
    }
}
