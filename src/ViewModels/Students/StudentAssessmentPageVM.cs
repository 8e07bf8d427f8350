using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.StudentAssessment;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Students
{
    /// <summary>
    /// View model for a student's PDF assessment: loads the file for the viewer and sends the
    /// saved file back as submitted.
    /// </summary>
    public class StudentAssessmentPageVM : PdfAssessmentVM
    {
        #region - Variables -
        private string _TitleClass;
        #endregion

        #region - Property -
        public string TitleClass
        {
            get { return _TitleClass; }
            set
            {
                if (_TitleClass != value)
                {
                    _TitleClass = value;
                    OnPropertyChanged("TitleClass");
                }
            }
        }

        #endregion

        #region - Constructor -
        public StudentAssessmentPageVM(INavigation nav, StudentAssessment assessmentDetail) : base(nav, assessmentDetail)
        {
            TitleClass = assessmentDetail.assessmentName;
        }
        #endregion

        #region - Methods -

        /// <summary>
        /// Leaving the page ends the assessment time, so time away is no longer counted.
        /// </summary>
        protected override void BackAction()
        {
            LocalStorage.GeneralIsAssesmentStarted = string.Empty;
            base.BackAction();
        }

        /// <summary>
        /// Sends the saved file with status Submitted and the minutes spent away from the app, then
        /// clears the assessment time and returns to the list.
        /// </summary>
        public async Task UpdateStudentAssessmentDetails()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Submitting...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        // The time away is kept in minutes as text; an unset value counts as none.
                        var timeAway = string.IsNullOrEmpty(LocalStorage.GeneralCurrentTimeAway) ? 0 : Convert.ToInt32(Convert.ToDouble(LocalStorage.GeneralCurrentTimeAway));

                        var request = UpdateStudentAssessmentRequestModel.Copy(AssessmentDetail, LocalStorage.GeneralUserId, AssessmentDetail.obtainedMarks, true, File, StudentAssessmentStatus.Submitted, timeAway);
                        await _businessCode.UpdateStudentAssessmentApi(request);

                        AssessmentDetail.assessmentStatus = StudentAssessmentStatus.Submitted;
                        LocalStorage.GeneralIsAssesmentStarted = string.Empty;
                        LocalStorage.GeneralCurrentTimeAway = "0";
                        LocalStorage.GeneralTotalTimeAway = string.Empty;

                        UserDialog.HideLoading();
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
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform updateStudentAssessment" } });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to submit assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        #endregion
    }
}
