/*
 * Runs one question page of a student's self-created assessment. Each page's view model holds the
 * whole question list, the current index and the shared StudentAssessment, and the page supplies
 * two callbacks that read the student's answer and drawing. Going back copies those values onto
 * the current ExamQuestion. Going forward first saves the answer to the server, and only then
 * pushes the next question's page, or the submitted page after the last question. Each next page
 * is built with the same list and assessment objects.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Views.Assesments;
using RallaTec.Views.Students;
using RallaTec.Views.StudentAssessmentQuestion;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RallaTec.ViewModels.StudentAssessmentQuestion 
{ 
    public class StudentAssessmentQuestionBaseVM : BaseViewModel
    {
        /// <summary>
        /// Set by the page and returns the awarded marks, the possible marks and the answer as
        /// JSON. When it is unset, callers use the default tuple: 0, 0 and a null answer.
        /// </summary>
        public Func<(int marks, int totalMarks, string answerJson)> GetStudentAnswer { get; set; }

        public Func<string> GetStudentDrawing { get; set; }

        public List<ExamQuestion> Questions { get; private set; }

        public int QuestionIndex { get; private set; }

        public StudentAssessment StudentAssessment { get; private set; }

        public ExamQuestion Question { get; private set; }

        public ICommand NextCommand { get; protected set; }

        public StudentAssessmentQuestionBaseVM(INavigation nav, List<ExamQuestion> questions, int index, StudentAssessment studentAssessment) : base(nav)
        {
            Questions = questions;
            QuestionIndex = index;
            StudentAssessment = studentAssessment;
            Question = questions[index];

            NextCommand = new Command(async () => await OnNext());
        }

        protected override void BackAction()
        {
            // Keeps the unsaved answer and drawing on this ExamQuestion, which is the same
            // instance held in the shared Questions list. Nothing is sent to the server on this
            // path.
            var studentAnswer = GetStudentAnswer == null ? default : GetStudentAnswer();
            Question.studentAnswerJson = studentAnswer.answerJson;
            Question.studentDrawing = GetStudentDrawing == null ? default : GetStudentDrawing();

            base.BackAction();
        }

        public virtual async Task OnNext()
        {
            try
            {
                // A false result means there was no connection or the save failed, and the student
                // has been told; the student stays on this question.
                if (!await Save()) return;

                // Example with three questions: at index 2, 2 + 1 >= 3, so the submitted page
                // opens; at index 1, the page for Questions[2] opens.
                if(QuestionIndex + 1 >= Questions.Count)
                {
                    await PushAsync(new ExamSubmittedPage(StudentAssessment));
                }
                else
                {
                    var question = Questions[QuestionIndex + 1];
                    ContentPage page = null;
                    // Only these three question types map to a page; for any other type, page
                    // stays null.
                    if (question.questionType == QuestionType.MultipleChoices)
                    {
                        page = new StudentMultipleChoiceQuestion(Questions, QuestionIndex + 1, StudentAssessment);
                    }
                    else if (question.questionType == QuestionType.MatchTheBoxes)
                    {
                        page = new StudentMatchBoxQuestionPage(Questions, QuestionIndex + 1, StudentAssessment);
                    }
                    else if (question.questionType == QuestionType.TextBoxes)
                    {
                        page = new StudentTextBoxQuestionPage(Questions, QuestionIndex + 1, StudentAssessment);
                    }

                    await PushAsync(page);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync("Please try again!", "Update failed", "Okay");
            }
        }

        private async Task<bool> Save()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return false;
                }

                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                var studentAnswer = GetStudentAnswer == null ? default : GetStudentAnswer();
                string studentDrawing = GetStudentDrawing == null ? default : GetStudentDrawing();
                // The payload for each question pairs the stored correct answer with the student's
                // answer and drawing. It also carries the question's text and type and the marks
                // the page computed; submissionDate is the device's local time with its offset.
                var model = new 
                {
                    studentId = StudentAssessment.studentId,

                    assessmentId = Question.assessmentID,
                    assessmentQuestionId = Question.id,
                    correctAnswer = Question.answerJson,
                    userAnswer = studentAnswer.answerJson,
                    drawingAnswer = studentDrawing,
                    submissionDate = DateTimeOffset.Now,

                    questionType = Question.questionType,
                    question = Question.question,

                    marks = studentAnswer.marks,
                    totalMarks = studentAnswer.totalMarks
                };

                await _businessCode.SubmitAnswer(model);
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Please try again!", "Update failed", "Okay");
                return false;
            }
            finally
            {
                // Runs after success and failure alike, so the loading dialog is hidden after each
                // attempt.
                UserDialog.HideLoading();
            }

        }
    }
}
