using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.StudentAssessment;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Assesments
{
    /// <summary>
    /// View model for scoring a student's PDF assessment: shows the time away and sends the score
    /// with the teacher's copy of the file as marked.
    /// </summary>
    public class StudentAssessmentDetailPageVM : BaseViewModel
    {
        #region - Variables -
        /// <summary>
        /// Stops a second submit while one is running; the page resets it each time it appears.
        /// </summary>
        public int SubmitCount = 0;
        private string _TitleAssess;
        private string _TimeAway;
        private string _Score;
        #endregion

        #region - Property -
        /// <summary>
        /// Set by the page before it appears.
        /// </summary>
        public StudentAssessment AssessmentDetail { get; set; }

        /// <summary>
        /// The teacher's saved copy of the student's file in base64, set by the page.
        /// </summary>
        public string AssessmentBase64 { get; set; }

        public ICommand SubmitCommand { get; private set; }

        public string TitleAssess
        {
            get { return _TitleAssess; }
            set
            {
                if (_TitleAssess != value)
                {
                    _TitleAssess = value;
                    OnPropertyChanged("TitleAssess");
                }
            }
        }

        public string TimeAway
        {
            get { return _TimeAway; }
            set
            {
                if (_TimeAway != value)
                {
                    _TimeAway = value;
                    OnPropertyChanged("TimeAway");
                }
            }
        }

        public string Score
        {
            get { return _Score; }
            set
            {
                if (_Score != value)
                {
                    _Score = value;
                    OnPropertyChanged("Score");
                }
            }
        }
        #endregion

        #region - Constructor -
        public StudentAssessmentDetailPageVM(INavigation nav) : base(nav)
        {
            SubmitCommand = new Command(OnSubmitAsync);
        }
        #endregion

        #region - Methods -

        /// <summary>
        /// Shows the row's values; an already marked row starts with its score.
        /// </summary>
        public void GetAssessmentDetail()
        {
            if (AssessmentDetail != null)
            {
                TitleAssess = AssessmentDetail.assessmentName;
                // The time away is counted in whole minutes.
                TimeAway = AssessmentDetail.timeAway + " min";
                Score = AssessmentDetail.obtainedMarks;
            }
        }

        /// <summary>
        /// The score must be a number before anything is sent.
        /// </summary>
        private async void OnSubmitAsync()
        {
            if (string.IsNullOrWhiteSpace(Score))
            {
                await UserDialogs.Instance.AlertAsync("Please enter score.", "Alert", "Ok");
                return;
            }
            if (!double.TryParse(Score, out _))
            {
                await UserDialogs.Instance.AlertAsync("Please enter a valid score.", "Alert", "Ok");
                return;
            }
            if (SubmitCount == 0)
            {
                SubmitCount += 1;
                await UpdateStudentAssessmentDetails();
            }
        }

        /// <summary>
        /// Sends the score as obtainedMarks with status Marked, then returns to the PDF page. A
        /// failed send allows another try.
        /// </summary>
        public async Task UpdateStudentAssessmentDetails()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        var request = UpdateStudentAssessmentRequestModel.Copy(AssessmentDetail, LocalStorage.GeneralUserId, Score.Trim(), false, AssessmentBase64, StudentAssessmentStatus.Marked, AssessmentDetail.timeAway);
                        await _businessCode.UpdateStudentAssessmentApi(request);

                        UserDialog.HideLoading();
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    SubmitCount = 0;
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                SubmitCount = 0;
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform updateStudentAssessment" } });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to update score", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        #endregion
    }
}
