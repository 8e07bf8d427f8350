/*
 * Drives a form that creates a new assessment or edits an existing one and sends it to a business
 * service. The screen first calls GetAssessment, which fills the bound properties either from
 * AssessmentDetail or from the current class. AddCommand then validates the fields and goes to
 * AddAssessment when AssessmentDetail is null, or to UpdateAssessmentDetails otherwise.
 * AttachmentCommand lets the user pick a PDF and stores its bytes as a Base64 string in File. Both
 * save paths need a network connection and a non-null _businessCode, and they close the page by
 * popping the navigation stack once the call returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Models.Assessment;
using RallaTec.Models.Class;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Assesments
{
    public class AddNewAssessmentPageVM : BaseViewModel
    {
        #region Declarations
        /// <summary>
        /// Chooses between create and edit mode: null means a new assessment, and non-null means
        /// that record is being edited. It must be set before GetAssessment and OnAddAsync run,
        /// because both branch on it.
        /// </summary>
        public Models.Assessment.AssessmentModel AssessmentDetail;
        string _AssesmentName;
        string _ClassName;
        /// <summary>
        /// Holds the picked PDF as Base64 text, and it is sent as assessmentFile on both add and
        /// update.
        /// </summary>
        string _File;
        string _FileName;
        /// <summary>
        /// A value of zero is read by Validate as "not entered", so zero marks can never be saved.
        /// </summary>
        int _TotalMarks;
        /// <summary>
        /// Holds the class picked in the form; ClassName and ClassId are copied from it whenever
        /// GetAssessment finds a match.
        /// </summary>
        ClassModel _SelectedClasses;
        string _ClassId;

        ObservableCollection<ClassModel> _GetAllClassesList;

        #endregion
        #region Properties
        public Command AddCommand { get; set; }
        public Command AttachmentCommand { get; set; }
        public string AssesmentName
        {
            get => _AssesmentName;
            set
            {
                if (_AssesmentName != value)
                {
                    _AssesmentName = value;
                    OnPropertyChanged(nameof(AssesmentName));
                }
            }
        }
        public string ClassName
        {
            get => _ClassName;
            set
            {
                if (_ClassName != value)
                {
                    _ClassName = value;
                    OnPropertyChanged(nameof(ClassName));
                }
            }
        }

        public string File
        {
            get => _File;
            set
            {
                if (_File != value)
                {
                    _File = value;
                    OnPropertyChanged(nameof(File));
                }
            }
        }
        public string FileName
        {
            get => _FileName;
            set
            {
                if (_FileName != value)
                {
                    _FileName = value;
                    OnPropertyChanged(nameof(FileName));
                }
            }
        }
        public int TotalMarks
        {
            get => _TotalMarks;
            set
            {
                if (_TotalMarks != value)
                {
                    _TotalMarks = value;
                    OnPropertyChanged(nameof(TotalMarks));
                }
            }
        }
        public ClassModel SelectedClasses
        {
            get => _SelectedClasses;
            set
            {
                if (_SelectedClasses != value)
                {
                    _SelectedClasses = value;
                    OnPropertyChanged(nameof(SelectedClasses));
                }
            }
        }
        public string ClassId
        {
            get => _ClassId;
            set
            {
                if (_ClassId != value)
                {
                    _ClassId = value;
                    OnPropertyChanged(nameof(ClassId));
                } 
            }
        }
        public ObservableCollection<ClassModel> GetAllClassesList
        {
            get => _GetAllClassesList;
            set
            {
                if (_GetAllClassesList != value)
                {
                    _GetAllClassesList = value;
                    OnPropertyChanged(nameof(GetAllClassesList));
                }
            }
        }
        #endregion
        #region LoadingOfAssessment
        /// <summary>
        /// Keeps the page's INavigation so a successful save can pop back. Both commands are
        /// created here, so they exist before the view binds to them.
        /// </summary>
        public AddNewAssessmentPageVM(INavigation nav) : base(null)
        {
            this.Navigation = nav;
            AddCommand = new Command(OnAddAsync);
            AttachmentCommand = new Command(OnAttachmentAsync);
        }

        /// <summary>
        /// Fills the form before it is shown. When editing, the stored fields are copied first,
        /// then the class is looked up by name in Constants.GetAllClassList. For a new assessment
        /// the class defaults to Constants.CurrentClass, so that value must be set beforehand. The
        /// work is synchronous, and the method only returns an already completed task.
        /// </summary>
        public async Task GetAssessment()
        {
            if (AssessmentDetail != null)
            {
                AssesmentName = AssessmentDetail.name;
                ClassName = AssessmentDetail.className;
                FileName = AssessmentDetail.assessmentFileName;
                TotalMarks = AssessmentDetail.totalMarks;
                // ClassName already came from the stored record; a match in the class list
                // replaces it and also supplies the id that the save needs.
                if (AssessmentDetail.className != null)
                {
                    // The match is on name, not id, and FirstOrDefault takes the first class with
                    // that name. If no class matches, SelectedClasses and ClassId stay as they
                    // were.
                    var selected = Constants.GetAllClassList.Where(a => a.name == AssessmentDetail.className).FirstOrDefault();
                    if (selected != null)
                    {
                        SelectedClasses = selected;
                        ClassName = selected.name;
                        ClassId = selected.id;
                    }
                }
            }
            else
            {
                // New assessments default to the class held in Constants.CurrentClass, matched by
                // name against the full class list.
                var selected = Constants.GetAllClassList.Where(a => a.name == Constants.CurrentClass.name).FirstOrDefault();
                if (selected != null)
                {
                    SelectedClasses = selected;
                    ClassName = selected.name;
                    ClassId = selected.id;
                }
            }
            await Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// Runs as an async void command handler, so any exception from the save methods is caught
        /// here and reported to App Center Crashes. Otherwise it would escape the handler.
        /// </summary>
        public async void OnAddAsync()
        {
            // A failed check has already shown its own alert, so the method just returns without
            // saving.
            if (!Validate())
                return;
            try
            {
                if (AssessmentDetail == null)
                {
                    await AddAssessment();
                }
                else
                {
                    await UpdateAssessmentDetails();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Lets the user pick a PDF file to attach to the assessment.
        /// </summary>
        /// <param name="obj"></param>
        private async void OnAttachmentAsync(object obj)
        {
            try
            {
                // PickFile yields null when the user cancels, and in that case the current
                // attachment is left unchanged.
                FileData fileData = await CrossFilePicker.Current.PickFile();
                if (fileData == null)
                    return;
                if (fileData != null)
                {
                    // Only the file name's ending is checked, and case is ignored, so "Quiz.PDF"
                    // and "quiz.pdf" are both accepted.
                    if (fileData.FileName.EndsWith("pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        FileName = fileData.FileName;
                        using var stream = fileData.GetStream();
                        // The whole file is Base64-encoded into memory, which grows it by a third:
                        // a 3,000-byte PDF becomes a 4,000-character string.
                        File = Convert.ToBase64String(fileData.DataArray);
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert("Alert", "Please Select pdf file only", "OK");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Checks the fields in a fixed order and alerts only on the first failure. The order is
        /// name, class, total marks, then file.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(AssesmentName))
            {
                UserDialogs.Instance.Alert("Please enter assessment name.");
                return false;
            }

            if (string.IsNullOrEmpty(ClassName))
            {
                UserDialogs.Instance.Alert("Please enter class name.");
                return false;
            }


            if (TotalMarks == 0)
            {
                UserDialogs.Instance.Alert("Please enter total marks.");
                return false;
            }

            // When creating, AssessmentDetail is null, so examType resolves to null through "?.".
            // Compared with AssessmentType.SelfCreated, that gives a non-zero result unless
            // SelfCreated is itself null, so a file is required. When editing, the file is skipped
            // only for assessments stored as self-created.
            if (string.Compare(this.AssessmentDetail?.examType, AssessmentType.SelfCreated) != 0)
            {

                if (string.IsNullOrEmpty(FileName))
                {
                    UserDialogs.Instance.Alert("Please select file.");
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Creates and posts a new assessment, then pops the page. When there is no connection, it
        /// hides the loader and alerts, and nothing is saved. Exceptions are logged and shown as an
        /// alert rather than rethrown.
        /// </summary>
        public async Task AddAssessment()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Clear);
                // The connection is checked before any model is built, so an offline tap sends
                // nothing to the service.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // If no business service is available, nothing is sent and the page stays
                    // open.
                    if (_businessCode != null)
                    {
                        // A fresh GUID string is the record's id. The creator is the current
                        // class's teacher, and examType is always set to Pdf for records made
                        // here.
                        var assessment = new AssessmentModel()
                        {
                            id = Guid.NewGuid().ToString(),
                            name = AssesmentName,
                            classId = ClassId,
                            className = ClassName,
                            assessmentFile = File,
                            assessmentFileName = FileName,
                            createdBy = Constants.CurrentClass.teacherId,
                            createdByTeacherId = Constants.CurrentClass.teacherId,
                            totalMarks = TotalMarks,
                            examType = AssessmentType.Pdf,

                        };
                        // The page is popped only after the API call returns; if the call throws,
                        // the catch block runs and the form stays open.
                        await _businessCode.AddAssessmentApi(assessment);
                        await Navigation.PopAsync();
                            UserDialog.HideLoading();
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
                await UserDialogs.Instance.AlertAsync("Not able to add new assessmnet", "Alert", "DISMISS");
            }
            finally{
                        UserDialog.HideLoading();
                    }
        }

        /// <summary>
        /// Sends edited fields while keeping the original id, creator, creation date and exam type
        /// from AssessmentDetail. The updater is LocalStorage.GeneralTeacherId, and the update time
        /// is the device's local clock. Its connection, service and error handling match
        /// AddAssessment.
        /// </summary>
        public async Task UpdateAssessmentDetails()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Clear);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        // Class id and name come from the current selection, and the signed-in
                        // teacher is recorded as the updater.
                        var assessment = new AssessmentModel()
                        {
                            id = AssessmentDetail.id,
                            name = AssesmentName,
                            classId = ClassId,
                            className = ClassName,
                            totalMarks = TotalMarks,
                            assessmentFileName = FileName,
                            assessmentFile = File,
                            createdBy = AssessmentDetail.createdBy,
                            createdByTeacherId = AssessmentDetail.createdByTeacherId,
                            createdDate = AssessmentDetail.createdDate,
                            updatedBy = LocalStorage.GeneralTeacherId,
                            updatedDate = DateTime.Now,
                            examType = AssessmentDetail.examType,
                        };
                        // The update payload carries every field, including the Base64 file, so an
                        // edit resends the attachment as well.
                        await _businessCode.UpdateAssessmentApi(assessment);
                        await Navigation.PopAsync();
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
                // The extra "Where" property tags this error in Crashes, so update failures can be
                // told apart from add failures.
                Crashes.TrackError(ex, new Dictionary<string, string>
                 {{ "Where", "perform updateAssessment" }});
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Not able to update assessmnet", "Alert", "DISMISS");
            }
                finally{
                        UserDialog.HideLoading();
                    }
        }
    }
}
