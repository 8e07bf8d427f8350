using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using RallaTec.Host;
using RallaTec.Platform;
using RallaTec.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RallaTec.Tests
{
    /// <summary>
    /// One web service for the run, started in-process on a free loopback port, and a fresh app with
    /// an empty data folder for each test.
    /// </summary>
    public abstract class TestApp
    {
        public const string TeacherEmail = "teacher@rallatec.test";
        public const string TeacherPassword = "teacher123";

        static readonly Lazy<string> Api = new Lazy<string>(() =>
        {
            WebApplication server = ServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            return server.Urls.First() + "/api";
        });

        protected readonly App App;

        protected TestApp()
        {
            App = HostSetup.Start(Path.Combine(Path.GetTempPath(), "rallatec-tests", Guid.NewGuid().ToString()), Api.Value);
        }

        protected static string BaseUri => Api.Value;

        protected static Xamarin.Forms.Page Page => FormsPlatform.CurrentPage;

        protected void SignInAsTeacher()
        {
            Driver.Tap("Teacher login here");
            Driver.Type("Username or email", TeacherEmail);
            Driver.Type("Password", TeacherPassword);
            Driver.Tap("Login");
        }

        /// <summary>
        /// Waits up to 10 s for work a page starts without awaiting it (which WaitIdle cannot see).
        /// </summary>
        protected static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
