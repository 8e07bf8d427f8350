using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Services;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Xamarin.Forms;

namespace RallaTec.ViewModels.AssessmentQuestion
{
    /// <summary>
    /// Edits a text-box question: texts placed on a picture in the image editor, whose layout is
    /// saved as the answer key. The page hands in the editor through GetTextBoxLayout and
    /// AddTextBox.
    /// </summary>
    public class TextBoxQuestionPageVM : BaseViewModel
    {
        /// <summary>
        /// A plain white 800 by 600 PNG. The editor shows it until a photo is chosen.
        /// </summary>
        const string DefaultPictureBase64 = "iVBORw0KGgoAAAANSUhEUgAAAyAAAAJYAQAAAACyDb/dAAAA6ElEQVR42u3NMQEAAAwCIPuX1hbbAwVID0QikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCKRSCQSiUQikUgkEolEIpFIJBKJRCL5TQZi5oNIWL0OEAAAAABJRU5ErkJggg==";

        bool _isNewQuestion;
        bool _hasPhoto;
        ImageSource _defaultTextBoxPicture;
        bool _isAddTextDialogOpen;
        string _dialogText;
        bool _useWhiteText;
        string _Title = "Text boxes";

        /// <summary>
        /// A null examQuestion means a new question for the given assessment; otherwise the given
        /// question is edited and the assessment, which is then null, is not read.
        /// </summary>
        public TextBoxQuestionPageVM(INavigation nav, AssessmentModel assessmentDetail, ExamQuestion examQuestion) : base(null)
        {
            Navigation = nav;
            AssessmentDetail = assessmentDetail;
            ExamQuestion = examQuestion;

            OptionsCommand = new Command(OptionsCommandAction);
            DialogAcceptCommand = new Command(DialogAcceptAction);

            _isNewQuestion = examQuestion == null;
            if (_isNewQuestion)
            {
                // The id is made here, so the add and the updates after it name the same question.
                ExamQuestion = new ExamQuestion
                {
                    id = Guid.NewGuid().ToString(),
                    assessmentID = assessmentDetail.id,
                    questionType = QuestionType.TextBoxes,
                    createdBy = Guid.NewGuid().ToString(),
                    updatedBy = Guid.NewGuid().ToString()
                };
            }

            if (!string.IsNullOrWhiteSpace(examQuestion?.backgroundImageUrl))
            {
                _hasPhoto = true;
                DefaultTextBoxPicture = ImageSource.FromUri(new Uri(WebServiceDetails.BaseUri + ExamQuestion.backgroundImageUrl));
            }
            else
            {
                DefaultTextBoxPicture = DefaultPicture();
            }
        }

        #region Properties
        public ICommand OptionsCommand { get; private set; }
        public ICommand DialogAcceptCommand { get; private set; }

        /// <summary>
        /// Set by the page: returns the editor's texts and shapes as JSON.
        /// </summary>
        public Func<string> GetTextBoxLayout { get; set; }

        /// <summary>
        /// Set by the page: adds a text to the editor, in white when the flag is set.
        /// </summary>
        public Action<string, bool> AddTextBox { get; set; }

        public AssessmentModel AssessmentDetail { get; private set; }

        public ExamQuestion ExamQuestion { get; private set; }

        public string Title
        {
            get { return _Title; }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// The editor's picture: the question's photo, or the plain default. Each new picture makes
        /// the page load the saved texts onto it again.
        /// </summary>
        public ImageSource DefaultTextBoxPicture
        {
            get { return _defaultTextBoxPicture; }
            set
            {
                if (_defaultTextBoxPicture != value)
                {
                    _defaultTextBoxPicture = value;
                    OnPropertyChanged(nameof(DefaultTextBoxPicture));
                }
            }
        }

        public bool IsAddTextDialogOpen
        {
            get { return _isAddTextDialogOpen; }
            set
            {
                if (_isAddTextDialogOpen != value)
                {
                    _isAddTextDialogOpen = value;
                    OnPropertyChanged(nameof(IsAddTextDialogOpen));
                }
            }
        }

        public string DialogText
        {
            get { return _dialogText; }
            set
            {
                if (_dialogText != value)
                {
                    _dialogText = value;
                    OnPropertyChanged(nameof(DialogText));
                }
            }
        }

        public bool UseWhiteText
        {
            get { return _useWhiteText; }
            set
            {
                if (_useWhiteText != value)
                {
                    _useWhiteText = value;
                    OnPropertyChanged(nameof(UseWhiteText));
                }
            }
        }
        #endregion

        #region Methods
        static ImageSource DefaultPicture()
        {
            return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(DefaultPictureBase64)));
        }

        /// <summary>
        /// Opens the add-text dialog empty; the dialog closes itself on either button.
        /// </summary>
        void OpenAddTextDialog()
        {
            DialogText = string.Empty;
            UseWhiteText = false;
            IsAddTextDialogOpen = true;
        }

        void DialogAcceptAction()
        {
            try
            {
                AddTextBox?.Invoke(DialogText, UseWhiteText);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Saves the editor's layout as the answer key: adds the first time, updates after that.
        /// The flag is cleared only after a successful add, so a failed add is tried again as an
        /// add.
        /// </summary>
        public async void OnSave()
        {
            if (string.IsNullOrWhiteSpace(ExamQuestion.question))
            {
                await UserDialogs.Instance.AlertAsync("Please enter your question", "Question is blank", "Okay");
                return;
            }

            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        ExamQuestion.answerJson = GetTextBoxLayout?.Invoke();

                        if (_isNewQuestion)
                        {
                            await _businessCode.AddAssessmentQuestion(ExamQuestion);
                            _isNewQuestion = false;
                        }
                        else
                        {
                            await _businessCode.UpdateAssessmentQuestionByIdApi(ExamQuestion);
                        }
                    }
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Not able to save question", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// Asks for camera permission if needed, then takes a photo for the editor. It reaches the
        /// server only on the next save.
        /// </summary>
        async void PhotoFromCamera()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (cameraStatus != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                    cameraStatus = results[Permission.Camera];
                }

                if (cameraStatus == PermissionStatus.Granted)
                {
                    if (!CrossMedia.Current.IsCameraAvailable)
                    {
                        UserDialogs.Instance.Alert("No camera avaialble.", null, "OK");
                        return;
                    }

                    using var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                    });
                    ChangePhoto(file);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Camera permission denied. Make sure you have given us camera permission, go to settings and enable camera permission for us.");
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
        /// Same as the camera flow, but picks from the gallery under Photos permission.
        /// </summary>
        async void PhotoFromGallery()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
                if (storageStatus != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Photos });
                    storageStatus = results[Permission.Photos];
                }

                if (storageStatus == PermissionStatus.Granted)
                {
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                        return;

                    using var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                    });
                    ChangePhoto(file);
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
        /// A null file means the person left without a photo, and nothing changes. Otherwise the
        /// photo goes on the question as base64 with its extension (".jpg") and into the editor.
        /// </summary>
        void ChangePhoto(MediaFile file)
        {
            if (file == null)
                return;

            ExamQuestion.backgroundImageType = new FileInfo(file.Path).Extension;
            using (var memory = new MemoryStream())
            {
                using (var stream = file.GetStream())
                {
                    stream.CopyTo(memory);
                    ExamQuestion.backgroundImage = Convert.ToBase64String(memory.ToArray());
                }
            }
            _hasPhoto = true;
            DefaultTextBoxPicture = ImageSource.FromFile(file.Path);
        }

        /// <summary>
        /// Only the options the device supports are offered. Remove Photo is the destructive button
        /// and appears only when a photo is shown; it puts the default picture back.
        /// </summary>
        async void OptionsCommandAction()
        {
            try
            {
                var cancel = "Cancel";
                var remove = "Remove Photo";
                var addText = "Add Text";
                var camera = "Add Photo From Camera";
                var gallery = "Add Photo From Gallery";
                var save = "Save";

                var buttons = new List<string> { addText };

                await CrossMedia.Current.Initialize();

                if (CrossMedia.Current.IsTakePhotoSupported)
                {
                    buttons.Add(camera);
                }
                if (CrossMedia.Current.IsPickPhotoSupported)
                {
                    buttons.Add(gallery);
                }
                buttons.Add(save);

                var action = await UserDialog.ActionSheetAsync("Please select an option", cancel, _hasPhoto ? remove : null, buttons: buttons.ToArray());

                if (action == addText)
                {
                    OpenAddTextDialog();
                }
                else if (action == remove)
                {
                    // The default picture takes the photo's place; the next save removes the photo.
                    _hasPhoto = false;
                    ExamQuestion.backgroundImage = string.Empty;
                    ExamQuestion.backgroundImageType = string.Empty;
                    DefaultTextBoxPicture = DefaultPicture();
                }
                else if (action == camera)
                {
                    PhotoFromCamera();
                }
                else if (action == gallery)
                {
                    PhotoFromGallery();
                }
                else if (action == save)
                {
                    OnSave();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion
    }
}
