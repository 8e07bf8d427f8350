/*
 * Backs the page for setting up a self-created exam. It builds a new AssessmentModel with a GUID
 * id, lets the user pick its class, and saves it to the server before the question editor is
 * opened or when the user saves. SaveCommand and QuestionCommand share Save. Its first successful
 * call goes through AddAssessmentApi and sets IsUpdate, so later saves use UpdateAssessmentApi and
 * OnDelete knows a server copy exists. GetAssessment reads Constants.GetAllClassList and
 * Constants.CurrentClass; if they are not set, nothing is preselected.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Models.Class;
using RallaTec.Services;
using RallaTec.Views.AssessmentQuestion;
using Plugin.Connectivity;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using RallaTec.Models.Assessment;
using Microsoft.AppCenter.Crashes;

namespace RallaTec.ViewModels.AssessmentQuestion
{
    public class CreateMyExamPageVM : BaseViewModel
    {
        #region - Variables 

        private ClassModel _SelectedClasses;
        private ObservableCollection<ClassModel> _GetAllClassesList;
        private string _Title = "Create My Exams";
        /// <summary>
        /// Tap guard for QuestionCommand. Taps that arrive while a save or push is in flight are
        /// ignored, and the finally in OnQuestionAsync clears it so a failure does not lock the
        /// command.
        /// </summary>
        private bool _isOpeningQuestions;
        #endregion

        #region - Constructor
        public CreateMyExamPageVM(INavigation nav) : base(nav)
        {
            // The id is made on the client before anything is saved, so add, update and delete all
            // use this same id.
            Assessment = new AssessmentModel { id = System.Guid.NewGuid().ToString(), examType = AssessmentType.SelfCreated };
            QuestionCommand = new Command(OnQuestionAsync);
            SaveCommand = new Command(async () => await Save());
            DeleteCommand = new Command(OnDelete);
            // Stays false until the first successful add; Save and OnDelete branch on it.
            IsUpdate = false;
        }

        #endregion

        #region - Property

        public Command QuestionCommand { get; set; }

        public Command SaveCommand { get; set; }

        public Command DeleteCommand { get; set; }

        public bool IsUpdate { get; private set; }

        public AssessmentModel Assessment { get; private set; }
        public string Title
        {
            get { return _Title; }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public ClassModel SelectedClasses
        {
            get { return _SelectedClasses; }
            // Copies the class id and name into Assessment so Validate and Save see the choice.
            // Setting null leaves the previous classId and className in the assessment.
            set
            {
                if (_SelectedClasses != value)
                {
                    _SelectedClasses = value;
                    if (_SelectedClasses != null)
                    {
                        Assessment.classId = _SelectedClasses.id;
                        Assessment.className = _SelectedClasses.name;
                    }
                    OnPropertyChanged("SelectedClasses");
                }
            }
        }

        public ObservableCollection<ClassModel> GetAllClassesList
        {
            get { return _GetAllClassesList; }
            set
            {
                if (_GetAllClassesList != value)
                {
                    _GetAllClassesList = value;
                    OnPropertyChanged("GetAllClassesList");
                }
            }
        }

        #endregion

        #region - Methods

        // Preselects the class whose name matches the current class
        public void GetAssessment()
        {
            try
            {
                // Matches by name, not id, so with two classes of the same name the first in the
                // list wins. FirstOrDefault gives null when none match, and the selection is then
                // left unchanged.
                var getAssessmentClass = Helpers.Constants.GetAllClassList.Where(a => a.name == Helpers.Constants.CurrentClass.name).FirstOrDefault();
                if (getAssessmentClass != null)
                {
                    SelectedClasses = getAssessmentClass;
                }
            }
            catch (Exception ex)
            {
                // Both are only tracked here and no class is preselected: a null class list, or a
                // null current class with a non-empty list.
                Crashes.TrackError(ex);
            }
        }


        private async void OnQuestionAsync(object obj)
        {
            if (_isOpeningQuestions) return;
            _isOpeningQuestions = true;
            try
            {
                // Saves first so the question page gets an assessment that already exists on the
                // server. If validation, connectivity or the API call fails, the page is not
                // opened.
                if (!await Save()) return;
                await Navigation.PushAsync(new ExamQuestionPage(Assessment));

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                _isOpeningQuestions = false;
            }
        }

        /// <summary>
        /// Checks the name first, then the class, and alerts only on the first missing field. The
        /// alert is not awaited, so Save returns false while it is still on screen.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(Assessment.name))
            {
                UserDialogs.Instance.Alert("Please enter assessment name."); return false;
            }
            if (string.IsNullOrEmpty(Assessment.classId))
            {
                UserDialogs.Instance.Alert("Please enter class name."); return false; 
            }

            return true;
        }

        private async Task<bool> Save()
        {
            try
            {
                if (!Validate())
                    return false;

                // Runs after validation, so missing fields are reported even when offline.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return false;
                }

                // The finally below hides the overlay on every exit, including the validation and
                // offline returns that happen before it is shown.
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                if (IsUpdate)
                {
                    await _businessCode.UpdateAssessmentApi(Assessment);
                }
                else
                {

                    await _businessCode.AddAssessmentApi(Assessment);
                    // Set only after the add call returns. If the add throws, IsUpdate stays false
                    // and the next save tries AddAssessmentApi again.
                    IsUpdate = true;
                }
                return true;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Any API exception is shown to the user and turned into false, so callers only
                // need the returned flag.
                await UserDialog.AlertAsync("Save failed");
                return false;
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        private async void OnDelete()
        {
            try
            {
                // Confirming deletes the exam on the server once it has been saved there, then
                // leaves the page.
                if (await UserDialog.ConfirmAsync("Are you sure?", "Deleting this exam", "Yes", "Cancel"))
                {
                    // An exam that was never saved exists only in memory, so confirming just pops
                    // the page without a server call.
                    if (IsUpdate)
                        await _businessCode.DeleteAssessmentByIdApi(Assessment.id);
                    await Navigation.PopAsync();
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
