/*
 * Shows one class's assessments and routes to creating, opening or deleting them.
 * GetAllAssessmentByClassId fetches the exams for ClassDetail.id and replaces AssessmentList.
 * OnAddAssessMent asks whether to upload a PDF or write questions. The PDF page gets the class
 * through Constants.CurrentClass and the self-made exam page through its constructor. Deletes go
 * to the server first, then the list is rebuilt without the removed item.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Models.Assessment;
using RallaTec.Models.Class;
using RallaTec.Views.Assesments;
using RallaTec.Views.AssessmentQuestion;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Classes
{
    public class ClassAssessmentPageVM : BaseViewModel
    {
        #region - Variables
        /// <summary>
        /// Stops the add action from running more than once; Cancel and the page's appearing reset it.
        /// </summary>
        public int ClassAssessmentPageCount = 0;

        private ObservableCollection<AssessmentModel> _assessmentList;

        private string _Title;
        #endregion

        #region - Property
        /// <summary>
        /// get or set the class detail
        /// </summary>
        public ClassModel ClassDetail { get; set; }

        /// <summary>
        /// The add assessment command
        /// </summary>
        public Command AddCommand { get; set; }

        public Command ExamSelectedCommand { get; private set; }

        public ObservableCollection<AssessmentModel> AssessmentList
        {
            get { return _assessmentList; }
            set
            {
                if (_assessmentList != value)
                {
                    _assessmentList = value;
                    OnPropertyChanged("AssessmentList");
                }
            }
        }

        public ICommand DeleteItemCommand { get; private set; }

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
        #endregion

        #region - Constructor
        public ClassAssessmentPageVM(INavigation nav, ClassModel classDetail) : base(nav)
        {
            ClassDetail = classDetail;

            AddCommand = new Command(OnAddAssessMent);
            ExamSelectedCommand = new Command<AssessmentModel>(OnExamSelected);
            DeleteItemCommand = new Command<AssessmentModel>(DeleteItemAction);
        }
        #endregion

        #region - Methods

        /// <summary>
        /// OnAddAssessment
        /// </summary>
        public async void OnAddAssessMent()
        {
            // The counter is set before the action sheet is shown and cleared again on Cancel.
            if (ClassAssessmentPageCount == 0)
            {
                ClassAssessmentPageCount += 1;
                var type1 = "Upload a PDF file";

                var type2 = "Create my own questions";
                // ActionSheetAsync returns the text of the tapped button, so the result is
                // compared with the same strings. Any other result, such as Cancel, takes the last
                // branch.
                var result = await UserDialog.ActionSheetAsync("How would you like to create the exam?", "Cancel", null, null, type1, type2);
                if (result == type1)
                {
                    // The PDF page starts on the class held in Constants.CurrentClass.
                    Constants.CurrentClass = ClassDetail;
                    await Navigation.PushAsync(new AddNewAssessmentPage(null));
                }
                else if (result == type2)
                {
                    // This page receives the class directly, so Constants.CurrentClass is left as
                    // it was.
                    await Navigation.PushAsync(new CreateMyExamPage(ClassDetail));
                }
                else
                {
                    ClassAssessmentPageCount = 0;
                }
            }
        }

        /// <summary>
        /// Get all assessmentByClassId
        /// </summary>
        public async Task GetAllAssessmentByClassId()
        {
            try
            {
                // The finally hides the overlay whether the call ends in a load, the offline alert
                // or an error.
                UserDialogs.Instance.ShowLoading("Loading...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    // ClassDetail.id keys the request; a null ClassDetail throws and ends in the
                    // catch.
                    var data = await _businessCode.GetAllAssessmentByClassIdApi(ClassDetail.id);
                    // The list is replaced, not filled in place, so the setter raises
                    // AssessmentList and the view rebinds.
                    AssessmentList = new ObservableCollection<AssessmentModel>(data.data);
                }
                else
                {
                    // When offline, the previous AssessmentList stays on screen.
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform getAllAssessmentByClassId" } });
                UserDialogs.Instance.Loading().Hide();
                // Any exception, including a null data list in the response, is shown as "No
                // assessment found".
                await UserDialogs.Instance.AlertAsync("No assessment found", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        private async void OnExamSelected(AssessmentModel model)
        {
            try
            {
                // Failures here are tracked only; the user sees no alert.
                await Navigation.PushAsync(new AssessmentDetailPage(model));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void DeleteItemAction(AssessmentModel model)
        {
            try
            {
                // Deletes on the server first. If this throws, the list is untouched and the error
                // is only tracked, with no alert.
                await _businessCode.DeleteAssessmentByIdApi(model.id);
                var list = AssessmentList.ToList();
                // Removes the first element equal to model. Assigning a new collection then raises
                // AssessmentList so the view drops the row.
                list.Remove(model);
                AssessmentList = new ObservableCollection<AssessmentModel>(list);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #endregion
    }
}
