/*
 * Ends an exam. Submit marks the assessment as submitted and sends it through the business layer.
 * OkCommand broadcasts CompleteExam on MessagingCenter, with this view model as the sender.
 * Submission needs a network connection. On success, the locally stored exam-started and end-time
 * values are cleared. On failure, the error is reported to App Center with the student and
 * assessment ids, and the user is asked to try again.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace RallaTec.ViewModels.StudentAssessmentQuestion
{
    public class StudentSubmittedVM : BaseViewModel
    {
        /// <summary>
        /// Subscribers must use this message name together with the StudentSubmittedVM sender type
        /// to receive the OK signal.
        /// </summary>
        public static readonly string CompleteExam = "COMPLETE-EXAM";


        public StudentSubmittedVM(Models.StudentAssessment.StudentAssessment studentAssessment) : base(null)
        {
            StudentAssessment = studentAssessment;
            Submit = new Command(OnSubmit);
            OkCommand = new Command(() =>
            {
                MessagingCenter.Send<StudentSubmittedVM>(this, CompleteExam);
            });
        }

        public Models.StudentAssessment.StudentAssessment StudentAssessment { get; private set; }

        public ICommand Submit { get; private set; }
        public ICommand OkCommand { get; private set; }

        async void OnSubmit()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return;
                }
                UserDialogs.Instance.ShowLoading("Sending...", MaskType.Black);

                // The status is set before the send, so after a failed submission the in-memory
                // assessment still reads Submitted.
                StudentAssessment.assessmentStatus = Common.StudentAssessmentStatus.Submitted;

                await this._businessCode.SubmitAssessment(StudentAssessment);
                // These are cleared only after SubmitAssessment completes, so a failed send leaves
                // the local exam values in place.
                Helpers.LocalStorage.GeneralIsExamStarted = string.Empty;
                Helpers.LocalStorage.GeneralExamEndTime = string.Empty;
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    {"studentid",StudentAssessment?.studentId},
                    {"assessmentId",StudentAssessment?.assesmentId}
                });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Please try again!", "Submit failed", "Okay");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
