using Acr.UserDialogs;
using RallaTec.Models.Assessment;
using RallaTec.Views.Assesments;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Assesments
{
    /// <summary>
    /// View model for one assessment of a class; it shows its values, opens edit, and deletes it
    /// after asking for confirmation.
    /// </summary>
    public class AssessmentDetailPageVM : BaseViewModel
    {
        #region - Variables -
        /// <summary>
        /// Stops edit from opening more than one page; the page resets it each time it appears.
        /// </summary>
        public int AssessmentDetailPageCount = 0;
        private AssessmentModel _AssessmentDetail;
        #endregion

        #region - Property -
        /// <summary>
        /// The assessment the page binds; replaced by the stored one each time the page appears.
        /// </summary>
        public AssessmentModel AssessmentDetail
        {
            get { return _AssessmentDetail; }
            set
            {
                if (_AssessmentDetail != value)
                {
                    _AssessmentDetail = value;
                    OnPropertyChanged("AssessmentDetail");
                }
            }
        }

        public Command EditCommand { get; set; }

        public Command DeleteCommand { get; set; }
        #endregion

        #region - Constructor -
        public AssessmentDetailPageVM(INavigation nav, AssessmentModel assessmentDetail) : base(nav)
        {
            EditCommand = new Command(OnEditAsync);
            DeleteCommand = new Command(OnDeleteAsync);
            AssessmentDetail = assessmentDetail;
        }
        #endregion

        #region - Methods -

        /// <summary>
        /// There is no call for one assessment, so the stored values come from its class's list,
        /// matched by id; an edit made on the next page then shows here. When it is not found the
        /// values shown stay as they were.
        /// </summary>
        public async Task GetAssessmentDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        var result = await _businessCode.GetAllAssessmentByClassIdApi(AssessmentDetail.classId);
                        var stored = result.data?.FirstOrDefault(x => x.id == AssessmentDetail.id);
                        if (stored != null)
                        {
                            AssessmentDetail = stored;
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
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform getAssessmentDetail" } });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to get assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        public async void OnEditAsync()
        {
            if (AssessmentDetailPageCount == 0)
            {
                AssessmentDetailPageCount += 1;
                await Navigation.PushAsync(new AddNewAssessmentPage(AssessmentDetail));
            }
        }

        public async void OnDeleteAsync()
        {
            // The bool is mapped to text, so only "NO" cancels the delete.
            var result = (await UserDialogs.Instance.ConfirmAsync("Are you sure, you want to delete this assessment ?", null, "YES", "NO")) ? "YES" : "NO";
            if (result != "NO")
            {
                await DeleteAssessment();
            }
        }

        /// <summary>
        /// Deletes the assessment, and with it the students' copies, then leaves the page.
        /// </summary>
        public async Task DeleteAssessment()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Deleting...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode == null) return;
                    await _businessCode.DeleteAssessmentByIdApi(AssessmentDetail.id);
                    UserDialog.HideLoading();
                    await Navigation.PopAsync();
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform deleteAssessmentById" } });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Not able to delete assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        #endregion
    }
}
