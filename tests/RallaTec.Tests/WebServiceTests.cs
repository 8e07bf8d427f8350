using System;
using System.Linq;
using System.Net.Http;
using GalaSoft.MvvmLight.Ioc;
using RallaTec.BusinessCode;
using RallaTec.Helpers;
using RallaTec.Models.Accounts;
using RallaTec.Models.Class;
using Xunit;

namespace RallaTec.Tests
{
    public class WebServiceTests : TestApp
    {
        IBusinessCode _businessCode => SimpleIoc.Default.GetInstance<IBusinessCode>();

        [Fact]
        public void TeacherSignsInAddsClassAndListsItWithCode()
        {
            var login = _businessCode.LoginApi(new LoginRequestModel { email = TeacherEmail, password = TeacherPassword }).Result;
            Assert.Equal("T", login.userType);
            LocalStorage.GeneralAuthorizationToken = login.access_token;
            var added = new ClassModel { id = Guid.NewGuid().ToString(), name = "Web 1", teacherId = login.teacherId, startDate = DateTime.Today };
            _businessCode.AddClassesApi(added).Wait();
            var listed = _businessCode.GetAllClassesApi().Result.data.Single(c => c.id == added.id);
            Assert.Equal("Web 1", listed.name);
            Assert.False(string.IsNullOrEmpty(listed.code));
        }

        [Fact]
        public void WrongPasswordAndMissingTokenAreRefused()
        {
            var wrong = Assert.Throws<AggregateException>(() => _businessCode.LoginApi(new LoginRequestModel { email = TeacherEmail, password = "wrong" }).Result);
            Assert.IsType<ApplicationException>(wrong.InnerException);
            var anonymous = new HttpClient().GetAsync(BaseUri + "/Class/GetAllClasses").Result;
            Assert.Equal(401, (int)anonymous.StatusCode);
        }
    }
}
