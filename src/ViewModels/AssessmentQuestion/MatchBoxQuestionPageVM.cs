/*
 * Edits one match-the-boxes question: the user builds pairs of boxes, can attach a background
 * photo, and saves the pairs as JSON on the question through the business layer. The constructor
 * either creates a new ExamQuestion for the given assessment or loads the pairs and photo URL from
 * an existing one. MatchBoxModel.Answers and MatchBoxQuestionList hold the same MatchBox objects
 * in two separate lists, so adding and deleting must change both. OptionsCommand's action sheet
 * leads to camera capture, gallery pick, photo removal or save, and a photo is stored on the
 * question as base64 text plus a file extension.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using MatchBox = RallaTec.Models.AssessmentQuestion.MatchBox;
using RallaTec.Services;
using RallaTec.Common;
using System.IO;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Acr.UserDialogs;
using Plugin.Connectivity;

namespace RallaTec.ViewModels.AssessmentQuestion
{
    public class MatchBoxQuestionPageVM : BaseViewModel
    {
        /// <summary>
        /// Stays true until the first add on the server completes; OnSave uses it to choose between
        /// adding and updating.
        /// </summary>
        bool _isNewQuestion;

        public Command AddCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand OptionsCommand { get; private set; }

        public AssessmentModel AssessmentDetail { get; private set; }

        public ExamQuestion ExamQuestion { get; private set; }

        Xamarin.Forms.ImageSource _photo;

        public ImageSource Photo
        {
            get
            {
                return _photo;
            }
            set
            {
                if (_photo != value)
                {
                    _photo = value;
                    OnPropertyChanged("Photo");
                }
            }
        }

        bool _hasPhoto;
        public bool HasPhoto
        {
            get
            {
                return _hasPhoto;
            }
            set
            {
                if (_hasPhoto != value)
                {
                    _hasPhoto = value;
                    OnPropertyChanged("HasPhoto");
                }
            }
        }

        /// <summary>
        /// The base gets null and Navigation is set right after. When examQuestion is null,
        /// assessment must not be null, because its id is read for the new question.
        /// </summary>
        public MatchBoxQuestionPageVM(INavigation nav, AssessmentModel assessment, ExamQuestion examQuestion) : base(null)
        {
            Navigation = nav;

            AssessmentDetail = assessment;
            ExamQuestion = examQuestion;

            AddCommand = new Command(OnAddAsync);
            SaveCommand = new Command(OnSave);
            DeleteCommand = new Command<MatchBox>(DeleteAction);
            OptionsCommand = new Command(OptionsCommandAction);

            _isNewQuestion = examQuestion == null;
            if (_isNewQuestion)
            {
                // The id is fixed here, before the first save, and stays the same for every update
                // that follows.
                ExamQuestion = new ExamQuestion
                {
                    id = Guid.NewGuid().ToString(),
                    assessmentID = assessment.id,
                    questionType = QuestionType.MatchTheBoxes,
                    createdBy = Guid.NewGuid().ToString(),
                    updatedBy = Guid.NewGuid().ToString()
                };

                MatchBoxModel = new MatchBoxModel();
            }
            else  if (!string.IsNullOrWhiteSpace(ExamQuestion.answerJson))
            {
                // The saved pairs are rebuilt from the answer JSON. When an existing question has
                // empty JSON, MatchBoxModel keeps its empty start value.
                MatchBoxModel = JsonConvert.DeserializeObject<MatchBoxModel>(ExamQuestion.answerJson);
            }

            // This tests the parameter rather than the property, so a newly created question never
            // loads a photo. The stored URL is relative and is joined to
            // WebServiceDetails.BaseUri; if the result is not a valid absolute URI, the Uri
            // constructor throws.
            if (!string.IsNullOrWhiteSpace(examQuestion?.backgroundImageUrl))
            {
                HasPhoto = true;
                var url = WebServiceDetails.BaseUri + ExamQuestion.backgroundImageUrl;
                Photo = Xamarin.Forms.ImageSource.FromUri(new Uri(url));
            }

            // The ObservableCollection constructor copies the items into a new list, so later
            // changes to MatchBoxModel.Answers do not appear here by themselves.
            MatchBoxQuestionList = new ObservableCollection<MatchBox>(MatchBoxModel.Answers);
        }

        /// <summary>
        /// Both lists hold the same instance, so this one reference removes the box from each.
        /// </summary>
        public void DeleteAction(MatchBox item)
        {
            try
            {
                MatchBoxModel.Answers.Remove(item);
                MatchBoxQuestionList.Remove(item);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public MatchBoxModel MatchBoxModel { get; private set; } = new MatchBoxModel();

        ObservableCollection<MatchBox> _MatchBoxQuestionList;
        public ObservableCollection<MatchBox> MatchBoxQuestionList
        {
            get { return _MatchBoxQuestionList; }
            set
            {
                if (_MatchBoxQuestionList != value)
                {
                    _MatchBoxQuestionList = value;
                    OnPropertyChanged("MatchBoxQuestionList");
                }
            }
        }

        void OnAddAsync(object obj)
        {
            try
            {
                // Every box after the first gets a 40-unit top gap. With no boxes the first one
                // gets zero margin; with one or more, the next gets Thickness(0, 40, 0, 0).
                var Margin = MatchBoxQuestionList.Count >= 1 ? new Thickness(0, 40, 0, 0) : new Thickness(0, 0, 0, 0);

                var matchBox = new MatchBox
                {
                    PartA = new MatchBoxPart(),
                    PartB = new MatchBoxPart(),
                    Margin = Margin
                };

                MatchBoxModel.Answers.Add(matchBox);
                MatchBoxQuestionList.Add(matchBox);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The pairs are serialized into answerJson again on each save; the question is added the
        /// first time and updated after that. _isNewQuestion turns false only after the add
        /// completes, so a failed add is tried again as an add on the next save. Errors are logged
        /// and their message is shown, and the overlay is hidden in finally.
        /// </summary>
        public async void OnSave()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                if ((CrossConnectivity.Current.IsConnected))
                {
                    if (_businessCode != null)
                    {
                        //1. Set json value
                        MatchBoxModel.GenerateRandomPartB();
                        // This runs after GenerateRandomPartB, so answerJson holds the model as
                        // that call left it.
                        ExamQuestion.answerJson = JsonConvert.SerializeObject(MatchBoxModel);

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
                    // Hides the overlay before the alert is awaited, because the finally block
                    // only runs after the alert is dismissed.
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync(ex.Message, "Unable to save", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// Asks for camera permission only when it is not already granted, then reads the result
        /// from the request. A cancelled capture returns a null file and leaves the question
        /// unchanged. The image is limited to 1200 in its larger dimension; its extension,
        /// including the dot, goes to backgroundImageType and its bytes go to backgroundImage as
        /// base64.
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
                    await CrossMedia.Current.Initialize();

                    if (!CrossMedia.Current.IsCameraAvailable)
                    {
                        UserDialogs.Instance.Alert("No camera avaialble.", null, "OK");
                        return;
                    }

                    // The loading overlay is shown on Android only; the finally block hides it on
                    // every platform and path, including the early returns.
                    if (Device.RuntimePlatform == "Android")
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    }
                    // The using declaration disposes the media file at the end of this block,
                    // after its stream has been read.
                    using var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                    });

                    if (file == null)
                        return;

                    var filePath = file.Path;
                    Photo = Xamarin.Forms.ImageSource.FromFile(filePath);

                    var fileInfo = new FileInfo(filePath);
                    ExamQuestion.backgroundImageType = fileInfo.Extension;

                    using (MemoryStream memory = new MemoryStream())
                    {
                        using (Stream stream = file.GetStream())
                        {
                            stream.CopyTo(memory);
                            ExamQuestion.backgroundImage = Convert.ToBase64String(memory.ToArray());
                        }
                    }

                    HasPhoto = true;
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
        /// Follows the same steps as PhotoFromCamera but asks for photo-library permission. A
        /// denied permission or unsupported picking ends without any message.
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

                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        UserDialogs.Instance.ShowLoading("Loading...");
                    }

                    using var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        MaxWidthHeight = 1200,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                    });

                    if (file == null)
                        return;

                    var filePath = file.Path;
                    var fileInfo = new FileInfo(filePath);
                    ExamQuestion.backgroundImageType = fileInfo.Extension;
                    Photo = Xamarin.Forms.ImageSource.FromFile(filePath);

                    using (MemoryStream memory = new MemoryStream())
                    {
                        using (Stream stream = file.GetStream())
                        {
                            await stream.CopyToAsync(memory);
                            ExamQuestion.backgroundImage = Convert.ToBase64String(memory.ToArray());
                        }
                    }

                    HasPhoto = true;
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
        /// PhotoFromCamera, PhotoFromGallery and OnSave are async void and are not awaited, so
        /// their errors are handled in their own catch blocks and never reach this one.
        /// </summary>
        async void OptionsCommandAction()
        {
            try
            {
                var cancel = "Cancel";
                var remove = "Remove Photo";
                var camera = "Add Photo From Camera";
                var gallery = "Add Photo From Gallery";
                var save = "Save";

                var buttons = new List<string>();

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

                // Passing null as the destructive label hides Remove Photo unless a photo is
                // present. Any other reply, including Cancel, matches no branch.
                var action = await UserDialog.ActionSheetAsync("Please select an option", cancel, HasPhoto ? remove : null, buttons: buttons.ToArray());

                if (action == remove)
                {
                    // Clears the flag and the base64 data and type on the question; Photo and
                    // backgroundImageUrl keep their values.
                    HasPhoto = false;
                    ExamQuestion.backgroundImage = string.Empty;
                    ExamQuestion.backgroundImageType = string.Empty;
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
    }
}
