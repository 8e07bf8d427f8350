/*
 * Shows a fill-in question drawn on an image. Shapes of type "text" from a stored image-editor
 * JSON become the boxes the student types into, over a background image from the web service base
 * address. When no saved answer exists, the key's shapes are loaded with their text emptied. The
 * camera and gallery commands check permission and take or pick one photo capped at 1200 pixels on
 * its longest side. They store the photo's path in Constants.TextBoxPic and send
 * LoadStudentTextBoxImage. ProvideStudentAnswer compares text boxes with the key in order,
 * ignoring case.
 */
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using RallaTec.Services;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace RallaTec.ViewModels.StudentAssessmentQuestion
{
    public class StudentTextBoxQuestionPageVM : StudentAssessmentQuestionBaseVM, IStudentTextBoxQuestionVM
    {
        /// <summary>
        /// Set to true just before the camera or gallery opens; this class never sets it back to
        /// false.
        /// </summary>
        public bool MediaOpened = false;
        /// <summary>
        /// Holds the whole decoded editor model. TextBoxes holds the same shape objects, so text
        /// typed into the boxes is present when this model is serialised as the answer.
        /// </summary>
        private SfImageEditorModel _sfImageEditorModel;

        public StudentTextBoxQuestionPageVM(INavigation nav, List<ExamQuestion> questions, int index,  StudentAssessment studentAssessment) :
            base(nav, questions, index, studentAssessment)
        {
            // A blank saved answer becomes null, so both the fallback and the showstudentAnswer
            // flag treat it as no answer.
            if (string.IsNullOrWhiteSpace(Question.studentAnswerJson))
                Question.studentAnswerJson = null;

            SetContent(Question.studentAnswerJson ?? Question.answerJson, Question.studentAnswerJson != null);
            GetStudentAnswer = ProvideStudentAnswer;
            CameraCommand = new Command(OnCameraAsync);
            GalleryCommand = new Command(OnGalleryAsync);
        }

        public Command CameraCommand { get; set; }
        public Command GalleryCommand { get; set; }

        public string BackgroundImageUrl
        {
            // The URL is rebuilt on every read; when backgroundImageUrl is null, the result is
            // just BaseUri.
            get => WebServiceDetails.BaseUri + Question.backgroundImageUrl;
        }

        public ObservableCollection<SfShape> TextBoxes { get; private set; }

        private void SetContent(string json, bool showstudentAnswer)
        {
            if (string.IsNullOrWhiteSpace(json))
                return;

            _sfImageEditorModel = JsonConvert.DeserializeObject<SfImageEditorModel>(json);

            // Only "text" shapes are answer fields; any other shapes stay in the model unchanged
            // and are serialised back with it.
            var shapesCollection = _sfImageEditorModel.shapes.Where(x => x.Type == "text").ToList();

            // The key's text is blanked so correct answers are not shown. Because the list holds
            // the same objects, this also blanks them inside _sfImageEditorModel.
            if (!showstudentAnswer)
            {
                foreach (var item in shapesCollection)
                    item.Text = "";
            }
            
            TextBoxes = new ObservableCollection<SfShape>(shapesCollection);
        }
        
        private async void OnCameraAsync(object obj)
        {
            try
            {
                var permissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                // Permission is requested only when it is not already granted, and the request's
                // result replaces the status checked below.
                if (permissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var permissionResults = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    permissionStatus = permissionResults[Plugin.Permissions.Abstractions.Permission.Camera];
                }

                if (permissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {

                    await CrossMedia.Current.Initialize();

                    if (!CrossMedia.Current.IsCameraAvailable)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("No camera avaialble.", null, "OK");
                        return;
                    }
                    // The loading overlay is shown only on Android; the finally block hides it on
                    // every exit path.
                    if (Device.RuntimePlatform == "Android")
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    }
                    MediaOpened = true;

                    using var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight

                    });

                    // A cancelled capture returns null and ends here; the finally block still
                    // hides the overlay.
                    if (file == null)
                        return;

                    // The message sent below carries no path, so a receiver has to take it from
                    // Constants.TextBoxPic.
                    Constants.TextBoxPic = file.Path;
                    FileInfo imgFile = new FileInfo(Constants.TextBoxPic);
                    using (var ms = new MemoryStream())
                    using (var stream = file.GetStream())
                    {
                        stream.CopyTo(ms);
                        var bytesRead = ms.ToArray();
                    }
                    UserDialog.HideLoading();
                    MessagingCenter.Send<string>("", "LoadStudentTextBoxImage");
                }
                else
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Camera permission denied. Make sure you have given us camera permission, go to settings and enable camera permission for us.", null, null, null);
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
        private async void OnGalleryAsync(object obj)
        {
            try
            {
                var permissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                if (permissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var permissionResults = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    permissionStatus = permissionResults[Plugin.Permissions.Abstractions.Permission.Photos];
                }

                if (permissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // When picking is not supported, the command ends with no alert, unlike the
                    // camera path.
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        return;
                    }
                    if (Device.RuntimePlatform == "Android")
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    }
                    MediaOpened = true;

                    using var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight

                    });

                    if (file == null)
                        return;

                    string filePath = file.Path;

                    FileInfo imgFile = new FileInfo(filePath);
                    Constants.TextBoxPic = filePath;
                    using (var ms = new MemoryStream())
                    using (var stream = file.GetStream())
                    {
                        stream.CopyTo(ms);
                        var bytesRead = ms.ToArray();
                    }
                    MessagingCenter.Send<string>("", "LoadStudentTextBoxImage");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading ();
            }
        }

        /// <summary>
        /// Scoring is positional and case-insensitive: box i is compared with key box i over the
        /// shorter list, and the maximum is the key's box count. For example, key ["Paris", "Rome"]
        /// with student ["paris", "Madrid"] gives (1, 2). An empty box scores only against an empty
        /// key text.
        /// </summary>
        private (int score, int max, string answerJson) ProvideStudentAnswer()
        {
            var score = 0;
            var max = 0;
            var correctShapes = JsonConvert.DeserializeObject<SfImageEditorModel>(Question.answerJson).shapes.Where(x => x.Type == "text").ToList();
            var studentShapes = _sfImageEditorModel.shapes.Where(x => x.Type == "text").ToList();

            for (int i = 0, l= Math.Min(studentShapes.Count, correctShapes.Count); i < l; i++)
            {
                if (String.Compare(correctShapes[i].Text, studentShapes[i].Text, true) == 0)
                    score++;
            }
            max = correctShapes.Count;

            // The whole editor model is saved, not just the text boxes, so SetContent can later
            // load it back as a saved answer.
            var answerJson = JsonConvert.SerializeObject(_sfImageEditorModel);

            return (score, max, answerJson);
        }
    }
}
