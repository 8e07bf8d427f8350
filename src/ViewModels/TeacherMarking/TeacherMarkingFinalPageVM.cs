/*
 * Final page of teacher marking. TotalMarks sums the marks given across every answer. OkCommand
 * broadcasts the exit-marking message through MessagingCenter. Submit sets the assessment's status
 * to Marked and sends it through the business code. Submit shows the loading mask while it works,
 * reports errors with the student and assessment ids, and hides the mask on every path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace RallaTec.ViewModels.TeacherMarking
{
    public class TeacherMarkingFinalPageVM : TeacherMarkingViewModelBase
    {
        /// <summary>
        /// Passes a fixed index of 0 to the base, together with the full answer list and
        /// assessment.
        /// </summary>
        public TeacherMarkingFinalPageVM(INavigation nav, List<StudentAssessmentAnswer> answers, RallaTec.Models.StudentAssessment.StudentAssessment studentAssessment)
            : base(nav, answers, 0, studentAssessment)
        {
            OkCommand = new Command(OkAction);
        }

        public ICommand OkCommand { get; set; }


        /// <summary>
        /// Recomputed on every read, with no change notification. Example: marks 2, 3 and 5 give
        /// 10. An empty answer list gives 0.
        /// </summary>
        public int TotalMarks => Answers.Select(x => x.Mark).Sum();

        private void OkAction()
        {
            try
            {
                // The generic argument is the base type, so subscribers must register for
                // TeacherMarkingViewModelBase senders to receive this message.
                MessagingCenter.Send<TeacherMarkingViewModelBase>(this, ExitMarkingMessage);
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task Submit()
        {
            try
            {
                // The offline check returns before any field changes, so the assessment object
                // stays as it was.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return;
                }

                UserDialogs.Instance.ShowLoading("Sending...", MaskType.Clear);
                // These fields change before the API call. If the submit fails, the in-memory
                // assessment still reads Marked and not pending.
                StudentAssessment.assessmentStatus = Common.StudentAssessmentStatus.Marked;
                StudentAssessment.isScrorePending = false;
               
                await _businessCode.SubmitAssessment(StudentAssessment);

            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "studentid", StudentAssessment?.studentId },
                        { "assessmentId", StudentAssessment?.assesmentId }
                    });

                // Hides the loading mask before the failure alert so the mask does not cover the
                // alert. The finally block hides it again.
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
