/*
 * Backs the student profile page: it shows profile fields and a picture, loads the stored profile
 * from the server and lets the student replace the picture from the camera or the gallery. Both
 * picture commands follow the same path. They obtain permission, then capture or pick a photo
 * capped at 1200 pixels, and show its local path right away. The photo is then shrunk to 100 by
 * 100 through the platform IMediaService, kept as base64 in UserProfileBase64, announced with a
 * LoadImage message and uploaded. The upload copies the profile previously loaded by
 * GetProfileDetail, so that method must run first. Exceptions in the picture commands are only
 * logged, while the two server calls also show an alert.
 */
using RallaTec.Models.Accounts;
using Xamarin.Forms;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Interfaces;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RallaTec.Models.Assessment;
using RallaTec.Views.Login;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Microsoft.AppCenter.Crashes;

namespace RallaTec.ViewModels.Profile
{
    /// <summary>
    /// This view model class will be used for StudentProfilePage
    /// </summary>
    public class StudentProfileVM : BaseViewModel
    {
        public StudentProfileVM(INavigation nav)
            : base(null)
        {
            this.Navigation = nav;
          
             // Both commands bind to async void handlers that catch and log their own exceptions.
             CameraCommand = new Command(OnCameraAsync);
            GalleryCommand = new Command(OnGalleryAsync);

        }

        /// <summary>
        /// This CameraCommand property is used event execute on camera button click
        /// </summary>
        public Command CameraCommand { get; set; }

        /// <summary>
        /// This GalleryCommand property is used event execute on gallery button click
        /// </summary>
        public Command GalleryCommand { get; set; }
        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentName = "Sample Student";
        /// <summary>
        /// The StudentName
        /// </summary>
        public string StudentName
        {
            get { return _StudentName; }
            set
            {
                if (_StudentName != value)
                {
                    _StudentName = value;
                    OnPropertyChanged("StudentName");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentDOB = "01 Jan 1993";
        /// <summary>
        /// The StudentDOB
        /// </summary>
        public string StudentDOB
        {
            get { return _StudentDOB; }
            set
            {
                if (_StudentDOB != value)
                {
                    _StudentDOB = value;
                    OnPropertyChanged("StudentDOB");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentEmail = "sample.student@mail.example";
        /// <summary>
        /// The StudentEmail
        /// </summary>
        public string StudentEmail
        {
            get { return _StudentEmail; }
            set
            {
                if (_StudentEmail != value)
                {
                    _StudentEmail = value;
                    OnPropertyChanged("StudentEmail");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentAddress = "12 Sample St,Sampletown,ST 0000";
        /// <summary>
        /// The StudentAddress
        /// </summary>
        public string StudentAddress
        {
            get { return _StudentAddress; }
            set
            {
                if (_StudentAddress != value)
                {
                    _StudentAddress = value;
                    OnPropertyChanged("StudentAddress");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentDateJoined = "1 Jan 2020";
        /// <summary>
        /// The StudentDateJoined
        /// </summary>
        public string StudentDateJoined
        {
            get { return _StudentDateJoined; }
            set
            {
                if (_StudentDateJoined != value)
                {
                    _StudentDateJoined = value;
                    OnPropertyChanged("StudentDateJoined");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentClasses = "3A";
        /// <summary>
        /// The StudentClasses
        /// </summary>
        public string StudentClasses
        {
            get { return _StudentClasses; }
            set
            {
                if (_StudentClasses != value)
                {
                    _StudentClasses = value;
                    OnPropertyChanged("StudentClasses");
                }
            }
        }

        /// <summary>
        /// Set to true just before the camera or picker opens; this class never sets it back to
        /// false.
        /// </summary>
        public bool MediaOpened;

        // <summary>
        // Backing field for property
        // </summary>
        private string _UserProfileBase64;

        // <summary>
        // The UserProfileBase64
        // </summary>
        public string UserProfileBase64
        {
            get { return _UserProfileBase64; }
            set
            {
                if (_UserProfileBase64 != value)
                {
                    _UserProfileBase64 = value;
                    OnPropertyChanged(nameof(UserProfileBase64));
                }
            }
        }


        /// <summary>
        /// Backing field for property
        /// </summary>
        private string _StudentProfilePicture = "profilepageusericon.png";
        /// <summary>
        /// The StudentProfilePicture
        /// </summary>
        public string StudentProfilePicture
        {
            get { return _StudentProfilePicture; }
            set
            {
                if (_StudentProfilePicture != value)
                {
                    _StudentProfilePicture = value;
                    OnPropertyChanged("StudentProfilePicture");
                }
            }
        }

        /// <summary>
        /// Null until GetProfileDetail succeeds; UpdateProfileDetail builds its request from this
        /// object.
        /// </summary>
        private GetProfileDetail _GetProfileDetailData = null;
        public GetProfileDetail GetProfileDetailData
        {
            get
            {
                return _GetProfileDetailData;
            }
            set
            {
                if (_GetProfileDetailData != value)
                {
                    _GetProfileDetailData = value;
                    OnPropertyChanged(nameof(GetProfileDetailData));
                }
            }
        }

        /// <summary>
        ///  This OnCameraAsync method will use for OnCameraAsync
        /// </summary>
        private async void OnCameraAsync(object obj)
        {
            try
            {
                // Permission is requested only when not already granted, and the result of the
                // request replaces the checked status.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                    status = results[Permission.Camera];
                }
                if (status == PermissionStatus.Granted)
                {
                    // Cleared before capture so an old image's base64 is not kept once a new
                    // capture starts.
                    UserProfileBase64 = string.Empty;
                    if (!CrossMedia.Current.IsCameraAvailable)
                    {
                        UserDialogs.Instance.Alert("No camera avaialble.", null, "OK");
                        return;
                    }
                    // The loading overlay is shown only on Android.
                    if (Device.RuntimePlatform == "Android")
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    }
                    MediaOpened = true;

                    // MaxWidthHeight scales the photo so its longer side is at most 1200 pixels,
                    // e.g. 4000x3000 becomes 1200x900.
                    var info = new StoreCameraMediaOptions()
                    {
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 1200
                    };
                    // The using declaration disposes the media file when the method exits, after
                    // the upload has finished.
                    using var file = await CrossMedia.Current.TakePhotoAsync(info);
                    // Null when the user cancels; returning here still runs the finally block,
                    // which hides the overlay.
                    if (file == null)
                        return;
                    else
                    {
                        var path = file.Path;
                        // The path goes both to the shared Constants.UserProfilePic and to the
                        // bound property, so the new picture shows before the upload.
                        Constants.UserProfilePic = path;
                        StudentProfilePicture = path;
                   
                    var mediaService = DependencyService.Get<IMediaService>();
                    var mediaBytes = await DependencyService.Get<IMediaService>().GetMediaInBytes(file.Path);
                    // Asks the platform media service for a 100 by 100 version of the full image
                    // bytes; only this small version is encoded and sent.
                    var resizeImage = await mediaService.ResizeImage(mediaBytes, 100, 100);

                    UserProfileBase64 = Convert.ToBase64String(resizeImage);
                    // The overlay is hidden before UpdateProfileDetail, which shows its own.
                    UserDialog.HideLoading();
                    // Subscribers to "LoadImage" with a string sender are notified; the sender
                    // passed is an empty string.
                    MessagingCenter.Send<string>("", "LoadImage");
                    await UpdateProfileDetail();

                    }
                }
                else
                {

                  // Shown when the camera permission is still not granted after the request.
                  await  UserDialogs.Instance.AlertAsync("Camera permission denied. Make sure you have given us camera permission, go to settings and enable camera permission for us.", null, null);

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        ///  This OnGalleryAsync method will use for OnGalleryAsync
        /// </summary>
        private async void OnGalleryAsync(object obj)
        {
            try
            {
                // Same flow as the camera command, but it needs the Photos permission and uses the
                // picker.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);

                
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Photos });
                    status = results[Permission.Photos];
                }
                if (status == PermissionStatus.Granted)
                {
                    UserProfileBase64 = string.Empty;
                    // When picking is not supported the method returns without telling the user.
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        return;
                    }
                    if (Device.RuntimePlatform == "Android")
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    }
                    MediaOpened = true;

                    var info = new PickMediaOptions()
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight
                    };

                    using var file = await CrossMedia.Current.PickPhotoAsync(info);

                    // Null when the user cancels the picker; the finally block hides any overlay.
                    if (file == null)
                    {
                        return;
                    }
                    var path = file.Path;
                    Constants.UserProfilePic = path;
                    StudentProfilePicture = path;
                    var mediaService = DependencyService.Get<IMediaService>();
                    var mediaBytes = await DependencyService.Get<IMediaService>().GetMediaInBytes(file.Path);
                    var resizeImage = await mediaService.ResizeImage(mediaBytes, 100, 100);

                    // Unlike the camera path, the overlay is not hidden here; UpdateProfileDetail
                    // shows its own and hides it when done.
                    UserProfileBase64 = Convert.ToBase64String(resizeImage);

                   
                    MessagingCenter.Send<string>("", "LoadImage");
                    await UpdateProfileDetail();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Get profile details
        /// </summary>
        /// <returns></returns>
        public async Task GetProfileDetail()
        {
            try
            {
                // The overlay is hidden again on success and by the finally block on every path.
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    #region Get Profile Detail Api
                    // With no _businessCode nothing is loaded and the profile data stays as it
                    // was.
                    if (_businessCode != null)
                    {
                        // Fetches the profile for the stored user id, unwraps its data and then
                        // replaces the shown picture with the server's ProfilePicture.
                        GetProfileDetailData = (await _businessCode.GetProfileDetailApi(LocalStorage.GeneralUserId)).data;
                        StudentProfilePicture = GetProfileDetailData.ProfilePicture;

                        UserDialog.HideLoading();
                    }

                    #endregion
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                         { "Where", "perform getProfileDetail" }
                    });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to get profile data", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// Sends the loaded profile with the new photo in profilePic
        /// </summary>
        public async Task UpdateProfileDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The JSON round trip copies every property whose name matches into a new
                    // request object; if no profile has been loaded the result is null, the next
                    // line throws, and the catch reports an update failure.
                    var request = JsonConvert.DeserializeObject<UpdateProfileDetailResponseModel>(JsonConvert.SerializeObject(GetProfileDetailData));
                    // Only the picture differs from the loaded profile; every other field is sent
                    // back unchanged.
                    request.profilePic = UserProfileBase64;
                    await _businessCode.UpdateProfileDetailApi(request);
                    // Hides the overlay right after the upload; the finally block hides it again
                    // on every path.
                    UserDialog.HideLoading();
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> {
                         { "Where", "perform updateProfileDetail" }
                    });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to update profile picture", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
