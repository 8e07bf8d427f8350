using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Plugin.Media;
using RallaTec.Host;
using RallaTec.Platform;
using RallaTec.ViewModels.Profile;
using RallaTec.Views.Profile;
using RallaTec.Views.Students;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace RallaTec.Tests
{
    public class ProfileTests : TestApp
    {
        public ProfileTests()
        {
            UserDialogs.Shown.Clear();
            CrossMedia.Pictures.Clear();
        }

        static IEnumerable<Element> All(Element element) => new[] { element }.Concat(element.LogicalChildren.SelectMany(All));

        static View Named(string styleId) => FormsPlatform.Invoke(() => All(Page).OfType<View>().First(v => v.StyleId == styleId));

        void SignInAsStudent(string name, string profilePic = null)
        {
            var student = LoginTests.AddClassWithStudent(name, withAssessment: false, profilePic: profilePic);
            Driver.Tap("Teacher login here");
            Driver.Type("Username or email", student.Email);
            Driver.Type("Password", "1234");
            Driver.Tap("Login");
        }

        [Fact]
        public void StudentSeesProfileDetailsAndNewPhoto()
        {
            SignInAsStudent("Cara Diaz", "cara.png");
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Profile");
            Assert.IsType<StudentProfile>(Page);
            var screen = Driver.Screen();
            foreach (var shown in new[] { "Cara Diaz", "1 Main St", "Class of Cara Diaz", new System.DateTime(2015, 3, 4).ToShortDateString(), new System.DateTime(2025, 9, 1).ToShortDateString() })
            {
                Assert.Contains(shown, screen);
            }
            var picture = (Image)Named("imgUserProfile");
            Assert.Equal("cara.png", ((FileImageSource)picture.Source).File);

            Driver.TapIcon("profilecameraicon.png");
            Assert.True(Named("GrdGallery1").IsVisible);
            Driver.Tap("Cancel");
            Assert.False(Named("GrdGallery1").IsVisible);

            var photo = Path.Combine(FormsPlatform.DataFolder, "photo.png");
            using (var bitmap = new SKBitmap(40, 30))
            using (var file = File.Create(photo))
            {
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            CrossMedia.Pictures.Enqueue(photo);
            Driver.TapIcon("profilecameraicon.png");
            Driver.Tap("Select photo from library");
            Assert.Equal(photo, ((FileImageSource)picture.Source).File);
            Assert.False(Named("GrdGallery1").IsVisible);
            Assert.NotEmpty(((StudentProfileVM)Page.BindingContext).UserProfileBase64);

            Driver.TapIcon("MenuCommand");
            Driver.Tap("Home");
            Assert.IsType<StudentMainPage>(Page);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void NoCameraAndFailedProfileCallShowTheirAlerts()
        {
            SignInAsStudent("Dan Eke");
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Profile");
            Driver.TapIcon("profilecameraicon.png");
            Driver.Tap("Take Photo");
            Assert.Contains("alert: No camera avaialble.", UserDialogs.Shown);

            FormsPlatform.Invoke(() => Helpers.LocalStorage.GeneralUserId = "no-such-user");
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Profile");
            Assert.Equal("alert: Alert: Unable to get profile data", UserDialogs.Shown.Last());
            Assert.Empty(FormsPlatform.Errors);
        }
    }
}
