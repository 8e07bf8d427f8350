/*
 * Drives the student profile screen through the UI driver against the shared web service. Each
 * test signs a freshly added student in by email and opens Profile from the menu. The picture test
 * checks what the page shows, what the server stores after each picture pick, and that a restart
 * on the same data folder loads the stored picture as a URI.
 */
using System.Collections.Generic;
using Plugin.Media;
using RallaTec.ViewModels.Profile;
using RallaTec.Views.Profile;
using RallaTec.Views.Students;
using Xamarin.Forms;

namespace RallaTec.Tests
{
    public class ProfileTests : TestApp
    {
        /// <summary>
        /// Walks an element and all its logical descendants depth first, each parent before its
        /// children.
        /// </summary>
        static IEnumerable<Element> All(Element element) => new[] { element }.Concat(element.LogicalChildren.SelectMany(All));

        /// <summary>
        /// Finds the first view on the current page with this StyleId, searching on the UI thread;
        /// it throws if there is none, which fails the test.
        /// </summary>
        static View Named(string styleId) => FormsPlatform.Invoke(() => All(Page).OfType<View>().First(v => v.StyleId == styleId));

        void SignInByEmail(string name, string profilePic = null)
        {
            var (_, student) = AddClassWithStudent(name, profilePic);
            Driver.Tap("Teacher login here");
            Driver.Type("Username or email", student.email);
            Driver.Type("Password", "1234");
            Driver.Tap("Login");
        }

        [Fact]
        public void StudentSeesProfileDetailsAndNewPhoto()
        {
            SignInByEmail("Cara Diaz", "cara.png");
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

            // Reads the picture the server stores for the signed-in user. The first check shows
            // that a library pick with nothing queued leaves it as it was.
            string SavedPicture() => Call(b => b.GetProfileDetailApi(LocalStorage.GeneralUserId)).data.profilePic;
            Driver.TapIcon("profilecameraicon.png");
            Driver.Tap("Select photo from library");
            Assert.Equal("cara.png", SavedPicture());

            // A queued file is what the next library pick returns.
            var photo = TempFile("photo.png", PngBytes);
            CrossMedia.Pictures.Enqueue(photo);
            Driver.Tap("Select photo from library");
            Assert.Equal(photo, ((FileImageSource)picture.Source).File);
            Assert.False(Named("GrdGallery1").IsVisible);
            var sent = ((StudentProfileVM)Page.BindingContext).UserProfileBase64;
            // The bytes the view model sent as base64 must equal the bytes downloaded from the
            // stored picture's URL.
            Assert.Equal(Convert.FromBase64String(sent), new System.Net.Http.HttpClient().GetByteArrayAsync(SavedPicture()).Result);

            HostSetup.Start(FormsPlatform.DataFolder, BaseUri);
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Profile");
            Assert.Equal(SavedPicture(), ((UriImageSource)((Image)Named("imgUserProfile")).Source).Uri.ToString());
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Home");
            Assert.IsType<StudentMainPage>(Page);
            Assert.Empty(FormsPlatform.Errors);
        }

        [Fact]
        public void NoCameraAndFailedProfileCallShowTheirAlerts()
        {
            SignInByEmail("Dan Eke");
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Profile");
            // The page is held weakly so the collection below can show it is released once the
            // second profile page replaces it.
            var first = FormsPlatform.Invoke(() => new WeakReference(Page));
            Driver.TapIcon("profilecameraicon.png");
            Driver.Tap("Take Photo");
            Assert.Contains("alert: No camera avaialble.", UserDialogs.Shown);

            // An unknown user id makes the profile request fail, which must end in an alert and no
            // recorded error.
            FormsPlatform.Invoke(() => Helpers.LocalStorage.GeneralUserId = "no-such-user");
            Driver.TapIcon("MenuCommand");
            Driver.Tap("Profile");
            Assert.Equal("alert: Alert: Unable to get profile data", UserDialogs.Shown.Last());
            Assert.Empty(FormsPlatform.Errors);
            // The profile page left for the second one is freed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(first.IsAlive);
        }
    }
}
