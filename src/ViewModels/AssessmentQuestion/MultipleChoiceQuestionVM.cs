/*
 * Edits one multiple-choice question of an assessment. The question is either a new one built in
 * the constructor or an existing one passed in. The page fills the choice list through
 * BindQuestionData for an existing question and adds rows through AddCommand. Adds and deletes
 * change TempMultipleChoiceQuestionList first, then replace MultipleChoiceQuestionList with a
 * fresh copy of it. OnSave checks the question text and choices, serializes each choice's text and
 * value to JSON, and sends an add or an update through the business layer depending on
 * _isNewQuestion. A photo from the camera or gallery is stored on ExamQuestion as Base64 with its
 * extension, and goes out with the next save.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RallaTec.ViewModels.AssessmentQuestion
{
    public class MultipleChoiceQuestionVM : BaseViewModel
    {
        #region Private Properties.
        /// <summary>
        /// Supplies the assessment id written into the question when it is first added.
        /// </summary>
        private AssessmentModel AssessmentDetail;
        /// <summary>
        /// The question being edited. When none is passed, it is a new object with a fresh GUID id,
        /// and every later add or update reuses that id so they all name the same record. The photo
        /// methods also write the image data here.
        /// </summary>
        public ExamQuestion ExamQuestion;
        /// <summary>
        /// True only while the question has not yet been added. It starts from whether a question
        /// was passed in and is cleared after a successful add.
        /// </summary>
        private bool _isNewQuestion;
        private ImageSource _photo;
        private bool _hasPhoto;
        #endregion
        public MultipleChoiceQuestionVM(INavigation nav, AssessmentModel assessmentDetail, ExamQuestion examQuestion) : base(null)
        {
            Navigation = nav;
            AssessmentDetail = assessmentDetail;
            // A null examQuestion means a new question, so its id and assessment link are fixed
            // now for save to reuse. Any other value is kept as the same object, so changes to its
            // image fields or answerJson also change the caller's instance.
            ExamQuestion = examQuestion == null
                         ? new ExamQuestion() 
                         { 
                             id = Guid.NewGuid().ToString(),
                             assessmentID = assessmentDetail.id,
                             createdBy = "",
                             createdDate = DateTime.UtcNow,
                             updatedBy = "",
                             updatedDate = DateTime.UtcNow,
                             questionType = QuestionType.MultipleChoices,
                         }
                         : examQuestion;
            _isNewQuestion = examQuestion == null;
            AddCommand = new Command(OnAddAsync);
            SaveCommand = new Command(OnSave);
            DeleteItemCommand = new Command<MultipleChoiceModel>(DeleteItemAction);
            // The temp list must exist before AddCommand or DeleteItemCommand runs, since both
            // change it in place. MultipleChoiceQuestionList stays null until the first add or
            // bind, which OnSave treats as zero choices.
            TempMultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>();
            OptionsCommand = new Command(OptionsCommandAction);

            // Only an existing question with a stored image path shows a photo at start. The
            // stored path is appended to the service base URI, and the Uri constructor throws if
            // the joined string is not a valid absolute URI.
            if (!string.IsNullOrWhiteSpace(examQuestion?.backgroundImageUrl))
            {
                HasPhoto = true;
                var imageUrl = RallaTec.Services.WebServiceDetails.BaseUri + ExamQuestion.backgroundImageUrl;
                this.Photo = ImageSource.FromUri(new Uri(imageUrl));
            }
        }

        #region Public Commands.
        public ICommand OptionsCommand { get; private set; }
        public Command AddCommand { get; set; }
        public ICommand SwitchSelectedCommand { get; set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand DeleteItemCommand { get; private set; }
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
                    OnPropertyChanged(nameof(Photo));
                } 
            } 
        }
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
                    OnPropertyChanged(nameof(HasPhoto));
                } 
            }
        }
        #endregion
        #region public properties
        private string _Title = "Multiple Choice";
        public string Title
        {
            get 
            { 
                return _Title; 
            }
            set
            {
                if (_Title != value)
                {
                    _Title = value; 
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        string _MultipleChoiceQuestion;
        public string MultipleChoiceQuestion
        {
            get
            {
                return _MultipleChoiceQuestion;
            }
            set
            {
                if (_MultipleChoiceQuestion != value)
                {
                    _MultipleChoiceQuestion = value;
                    OnPropertyChanged(nameof(MultipleChoiceQuestion));
                }
            }
        }
        /// <summary>
        /// The list bound to the screen. It is replaced with a new collection rather than edited,
        /// so its setter raises the change notification.
        /// </summary>
        ObservableCollection<MultipleChoiceModel> _MultipleChoiceQuestionList;
        public ObservableCollection<MultipleChoiceModel> MultipleChoiceQuestionList
        {
            get
            {
                return _MultipleChoiceQuestionList;
            }
            set
            {
                if (_MultipleChoiceQuestionList != value)
                {
                    _MultipleChoiceQuestionList = value;
                    OnPropertyChanged(nameof(MultipleChoiceQuestionList));
                }
            }
        }
        /// <summary>
        /// Working copy of the choices that add and delete edit in place;
        /// MultipleChoiceQuestionList is rebuilt from it after each change. Both collections hold
        /// the same MultipleChoiceModel objects, so edits to a row's text or switch are seen in
        /// either.
        /// </summary>
        ObservableCollection<MultipleChoiceModel> _TempMultipleChoiceQuestionList;
        public ObservableCollection<MultipleChoiceModel> TempMultipleChoiceQuestionList
        {
            get
            {
                return _TempMultipleChoiceQuestionList;
            }
            set
            {
                if (_TempMultipleChoiceQuestionList != value)
                {
                    _TempMultipleChoiceQuestionList = value;
                    OnPropertyChanged(nameof(TempMultipleChoiceQuestionList));
                }
            }
        }
        bool _IsMultipleChoiceListViewVisible = false;
        public bool IsMultipleChoiceListViewVisible
        {
            get
            {
                return _IsMultipleChoiceListViewVisible;
            }
            set
            {
                if (_IsMultipleChoiceListViewVisible != value)
                {
                    _IsMultipleChoiceListViewVisible = value;
                    OnPropertyChanged(nameof(IsMultipleChoiceListViewVisible));
                }
            }
        }
        #endregion
        #region public Methods
        /// <summary>
        /// Runs the checks in order and stops at the first failure with an alert: blank question,
        /// no choices, any blank choice text, a correct-choice count other than one, and then
        /// duplicate texts. Only when every check passes is the JSON built and sent.
        /// </summary>
        async void OnSave()
        {
            if (string.IsNullOrWhiteSpace(MultipleChoiceQuestion))
            {
                await UserDialogs.Instance.AlertAsync("Please enter your question", "Question is blank", "Okay");
                return;
            }
            if ((MultipleChoiceQuestionList?.Count ?? 0) == 0)
            {
                await UserDialogs.Instance.AlertAsync("Please add choices", "Choices", "Okay");
                return;
            }

            // Only text and value go into the JSON, so the switch flags of the model are not
            // saved. For example, two choices give
            // [{"text":"A","value":true},{"text":"B","value":false}].
            var answers = MultipleChoiceQuestionList.Select(x =>
                          new { text = x.text, value = x.value }).ToList();

            foreach (var answer in answers)
            {
                if (string.IsNullOrWhiteSpace(answer.text))
                {
                    await UserDialog.AlertAsync("A choice cannot be blank", "Please provide a value", "OK");
                    return;
                }
            }

            // Exactly one choice must be marked correct, so both zero and two marked choices fail
            // here.
            if (answers.Where(x => x.value).Count() != 1)
            {
                await UserDialog.AlertAsync("Please indicate one correct choice only", null, "OK");
                return;
            }

            // Groups by exact text, so "Red" and "red" count as different, and so do "Red" and
            // "Red " with a trailing space. Each text that appears more than once is listed once
            // in the alert, joined by commas.
            var duplicates = answers.GroupBy(item => new { text = item.text })
                                    .Where(g => g.Count() > 1)
                                    .Select(g => g.Key.text);
            if (duplicates.Count() >= 1)
            {
                await UserDialog.AlertAsync(string.Join(",", duplicates), "The following choices are duplicated, please correct.", "OK");
                return;
            }

            var jsonresult = JsonConvert.SerializeObject(answers);

            // After the first successful add, later saves from this screen send updates. An add
            // that is offline or fails keeps the flag, so the next save adds again.
            if (_isNewQuestion)
            {
                await AddAssessmentQuestionDetails(jsonresult);
            }
            else
            {
                await UpdateAssessmentQuestionDetails(jsonresult);
            }

        }
        /// <summary>
        /// Loads an existing question into the form. An answerJson that starts with the 9-character
        /// prefix "choices: " has that prefix cut off, and the trimmed value is written back onto
        /// ExamQuestion, so later calls see plain JSON.
        /// </summary>
        public void BindQuestionData()
        {
            MultipleChoiceQuestion = ExamQuestion.question;
            if (ExamQuestion?.answerJson?.StartsWith("choices: ") == true)
            {
                ExamQuestion.answerJson = ExamQuestion.answerJson.Substring(9);
            }
            var answers = JsonConvert.DeserializeObject<IList<MultipleChoiceModel>>(ExamQuestion.answerJson);

            // The two switch flags are kept opposite to each other and follow value, so the row
            // shows which choice is the correct one.
            foreach (var item in answers)
            {
                if (item.value == true)
                {
                    item.IsSwitchOn = true;
                    item.IsSwitchOff = false;
                }
                else
                {
                    item.IsSwitchOn = false;
                    item.IsSwitchOff = true;
                }
            }

            // Both lists start from the same loaded items, so the working list that add and delete
            // use matches what is shown.
            TempMultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(answers);
            MultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(answers);
            IsMultipleChoiceListViewVisible = true;
        }
        /// <summary>
        /// Appends a blank choice that is marked wrong. It needs text before OnSave passes the
        /// blank-choice check. Any exception is only reported to App Center Crashes.
        /// </summary>
        void OnAddAsync(object obj)
        {
            try
            {
                var answer = new MultipleChoiceModel();
                answer.text = string.Empty;
                answer.value = false;
                answer.IsSwitchOff = true;
                answer.IsSwitchOn = false;
                TempMultipleChoiceQuestionList.Add(answer);
                MultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(TempMultipleChoiceQuestionList);
                IsMultipleChoiceListViewVisible = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Sends the question as a new record. When offline, it hides the loader and shows an alert
        /// without sending. _isNewQuestion then stays true, as it also does when _businessCode is
        /// null or the call throws. The finally block hides the loader on every path.
        /// </summary>
        public async Task AddAssessmentQuestionDetails(string choicesJson)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected == true)
                {
                    if (_businessCode != null)
                    {
                        // The add sends the GUID made in the constructor, so later updates name
                        // the same question. The background image comes from ExamQuestion, where
                        // ChangePhotoAsync or the remove option has set it.
                        ExamQuestion examQuestion = new ExamQuestion
                        {
                            id = ExamQuestion.id,
                            assessmentID = AssessmentDetail.id,
                            question = this.MultipleChoiceQuestion,
                            questionType = QuestionType.MultipleChoices,
                            answerJson = choicesJson,
                            studentAnswerJson = "",
                            createdBy = Guid.NewGuid().ToString(),
                            backgroundImage = ExamQuestion.backgroundImage,
                            backgroundImageType = ExamQuestion.backgroundImageType
                        };
                        await _businessCode.AddAssessmentQuestion(examQuestion);
                        // Cleared only after the add call returns without an exception.
                        _isNewQuestion = false;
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
                await UserDialogs.Instance.AlertAsync("Not able to update assessmnet", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        /// <summary>
        /// Sends the edited question under its existing id. EnsureIsConnected is called before the
        /// loader appears, so if it throws, the catch block still shows the update alert and
        /// reports the error.
        /// </summary>
        public async Task UpdateAssessmentQuestionDetails(string choicesJson)
        {
            try
            {
                EnsureIsConnected();

                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);
                if (_businessCode != null)
                {
                    // The assessment id comes from ExamQuestion rather than AssessmentDetail, so a
                    // question keeps the assessment it was created or loaded with.
                    ExamQuestion examQuestion = new ExamQuestion
                    {
                        id = ExamQuestion.id,
                        assessmentID = ExamQuestion.assessmentID,
                        question = this.MultipleChoiceQuestion,
                        questionType = QuestionType.MultipleChoices,
                        answerJson = choicesJson,
                        studentAnswerJson = "",
                        createdBy = Guid.NewGuid().ToString(),
                        backgroundImage = ExamQuestion.backgroundImage,
                        backgroundImageType = ExamQuestion.backgroundImageType,
                        updatedBy = Guid.NewGuid().ToString(),
                        updatedDate = DateTime.Now,
                    };
                    await _businessCode.UpdateAssessmentQuestionByIdApi(examQuestion);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to update assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        /// <summary>
        /// Removes the row from the working list and publishes a new copy. The list view is hidden
        /// once no choices remain. Removing an item that is not in the list changes nothing, and
        /// the list is still republished.
        /// </summary>
        void DeleteItemAction(MultipleChoiceModel model)
        {
            try
            {
                TempMultipleChoiceQuestionList.Remove(model);
                MultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(TempMultipleChoiceQuestionList);
                IsMultipleChoiceListViewVisible = MultipleChoiceQuestionList.Count > 0 ? true : false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region Background photo
        /// <summary>
        /// Takes a photo resized so its longer side is at most 1200 pixels, then passes it to
        /// ChangePhotoAsync, which ignores a null result.
        /// </summary>
        async void PhotoFromCamera()
        {
            try
            {
                // The permission request is made only when the current status is Denied.
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                if (status == PermissionStatus.Denied)
                {
                    if (await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>() == PermissionStatus.Denied)
                    {
                        await UserDialogs.Instance.AlertAsync("Please grant permission to camera from your device's setting", "Permission denied");
                    }
                }

                using var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1200
                });
                await ChangePhotoAsync(file);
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
        /// Works like PhotoFromCamera but picks from the gallery, and checks the photos permission
        /// first only on iOS.
        /// </summary>
        async void PhotoFromGallery()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Photos>();
                    if (status == PermissionStatus.Denied)
                    {
                        if (await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Photos>() == PermissionStatus.Denied)
                        {
                            await UserDialogs.Instance.AlertAsync("Please grant permission to photos from your device's setting", "Permission denied");
                        }
                    }
                }

                using var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1200
                });
                await ChangePhotoAsync(file);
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
        /// Records the file extension, with its leading dot (for example ".jpg"), as the image
        /// type. It then shows the photo from its local path and copies the whole stream into
        /// memory to store as Base64 on ExamQuestion. Nothing is sent here; the image travels with
        /// the next add or update.
        /// </summary>
        async Task ChangePhotoAsync(MediaFile file)
        {
            if (file is null)
            {
                return;
            }

            string photoPath = file.Path;
            FileInfo fi = new FileInfo(photoPath);
            ExamQuestion.backgroundImageType = fi.Extension;
            this.Photo = ImageSource.FromFile(photoPath);
            using (var memory = new MemoryStream())
            {
                using (Stream stream = file.GetStream())
                {
                    await stream.CopyToAsync(memory);
                    ExamQuestion.backgroundImage = Convert.ToBase64String(memory.ToArray());
                }
            }
            HasPhoto = true;
        }
        /// <summary>
        /// Builds the action sheet from what the device supports. Camera and gallery appear only
        /// when CrossMedia reports them, Save always appears, and Remove Photo is passed as the
        /// destructive button only while a photo is shown. Cancel or dismissal returns a value that
        /// matches no branch, so nothing happens.
        /// </summary>
        async void OptionsCommandAction()
        {
            try
            {
                string cancel = "Cancel";
                string remove = "Remove Photo";
                string camera = "Add Photo From Camera";
                string gallery = "Add Photo From Gallery";
                string save = "Save";

                // Initialize must complete before the IsTakePhotoSupported and
                // IsPickPhotoSupported flags are read.
                await CrossMedia.Current.Initialize();
                var list = new List<string>();
                if (CrossMedia.Current.IsTakePhotoSupported) list.Add(camera);
                if (CrossMedia.Current.IsPickPhotoSupported) list.Add(gallery);
                list.Add(save);

                string[] buttons = list.ToArray();
                string action = await UserDialog.ActionSheetAsync("Please select an option", cancel, HasPhoto ? remove : null, null, buttons);
                if (action == remove)
                {
                    // Clears the stored image and its type to empty strings, so the next save
                    // sends no image. Photo keeps its value and only HasPhoto changes.
                    HasPhoto = false;
                    ExamQuestion.backgroundImage = string.Empty;
                    ExamQuestion.backgroundImageType = string.Empty;
                }
                else if (action == camera)
                {
                    // PhotoFromCamera, PhotoFromGallery and OnSave are async void, so this method
                    // returns without waiting for them, and their errors are handled inside them.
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
