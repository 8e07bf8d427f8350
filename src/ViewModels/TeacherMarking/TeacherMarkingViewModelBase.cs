/*
 * Base for the pages that mark one question of a student's assessment. Each page gets the same
 * answer list, its own index into that list and the assessment. Next submits the current answer
 * and, only on success, pushes the page for the next answer's QuestionType, or the final marking
 * page after the last one. Back from the first question broadcasts ExitMarkingMessage through
 * MessagingCenter; from any later question it pops back.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using RallaTec.Common;
using RallaTec.Models.StudentAssessment;
using RallaTec.Views.TeacherMarking;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace RallaTec.ViewModels.TeacherMarking
{
    public class TeacherMarkingViewModelBase : BaseViewModel
    {
        /// <summary>
        /// Key that subscribers listen for to leave marking when Back is pressed on the first
        /// question.
        /// </summary>
        public static readonly string ExitMarkingMessage = "EXIT-MARKING";
        /// <summary>
        /// The index must be within the answers list, or answers[index] throws. CurrentAnswer is
        /// fixed here and is the answer that Save submits.
        /// </summary>
        public TeacherMarkingViewModelBase(INavigation nav, List<StudentAssessmentAnswer> answers, int index, StudentAssessment studentAssessment) : base(nav)
        {
            Answers = answers;
            CurrentAnswer = answers[index];
            StudentAssessment = studentAssessment;

            NextCommand = new Command(async () => await OnNext());

            QuestionIndex = index;

        }

        public System.Windows.Input.ICommand NextCommand { get; protected set; }
        protected int QuestionIndex { get; private set; }
        public List<Models.StudentAssessment.StudentAssessmentAnswer> Answers { get; private set; }
        public StudentAssessmentAnswer CurrentAnswer { get; private set; }
        public StudentAssessment StudentAssessment { get; private set; }

        #region Actions

        /// <summary>
        /// The first question sends ExitMarkingMessage rather than popping, and leaves the exit to
        /// whatever subscribes. Later questions pop back to the previous question page.
        /// </summary>
        protected override async void BackAction()
        {
            try
            {
                //Exit marking
                if (QuestionIndex == 0)
                {
                    MessagingCenter.Send<TeacherMarkingViewModelBase>(this, ExitMarkingMessage);
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected virtual async System.Threading.Tasks.Task OnNext()
        {
            try
            {
                // A failed save has already shown its alert, so returning here keeps the user on
                // this question.
                if (!await Save())
                    return;
               
                // For example, with 3 answers and index 2, 2 + 1 >= 3, so the final page opens
                // instead of a question page.
                if (QuestionIndex + 1 >= Answers.Count)
                {
                    await PushAsync(new TeacherMarkingFinalPage(Answers, StudentAssessment));
                    return;
                }

                var nextQuestion = Answers[QuestionIndex + 1];

                Page nextPage = null;

                // The next page is chosen by the next answer's QuestionType and gets index + 1
                // along with the same list and assessment.
                if (nextQuestion.QuestionType == QuestionType.MultipleChoices)
                {
                    nextPage = new MultipleChoicesQuestion(Answers, QuestionIndex + 1, StudentAssessment);
                }
                else if (nextQuestion.QuestionType == QuestionType.MatchTheBoxes)
                {
                    nextPage = new MatchBoxQuestion(Answers, QuestionIndex + 1, StudentAssessment);
                }
                else if (nextQuestion.QuestionType == QuestionType.TextBoxes)
                {
                    nextPage = new TextBoxQuestion(Answers, QuestionIndex + 1, StudentAssessment);
                }

                await PushAsync(nextPage);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync("Please try again!", "Update failed", "Okay");
            }
        }

        #endregion


        #region Saving

        /// <summary>
        /// Returns false after an alert when offline or when SubmitAnswer throws, and true once the
        /// submit completes. The loader shows only after the connectivity check, and the finally
        /// hides it on every path.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> Save()
        {
            try
            {

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return false;
                }
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                await _businessCode.SubmitAnswer(CurrentAnswer);

                return true;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync("Please try again!", "Update failed", "Okay");

                return false;
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }


        #endregion

    }
}
