/*
 * Backs the signed-in student's main page: it lists that student's assessments and, when one is
 * picked, acts on its status. For a new self-created assessment, its questions are loaded,
 * filtered, ordered and numbered; the first question's page then opens with the full list, and the
 * exam is marked as started in LocalStorage. Other new assessments open a view page, while
 * submitted and marked ones only show an alert. The question pages take the list from here and
 * carry it forward themselves.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using RallaTec.Services;
using RallaTec.Views.Login;
using RallaTec.Views.Students;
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
using RallaTec.Views.StudentAssessmentQuestion;
using System.Collections.ObjectModel;

namespace RallaTec.ViewModels.Students
{
    public class StudentMainPageVM : BaseViewModel, IStudentMainPageVM
    {
        /// <summary>
        /// questionCount is the running number used while numbering questions; both counters are
        /// reset to 0 in PageAppearing.
        /// </summary>
        public int StudentMainPageCount, questionCount;

        public StudentMainPageVM(INavigation nav) : base(nav)
        {
            this.AssessmentSelectCommand = new Command<StudentAssessment>(AssessmentSelectedAction);
        }

        public ICommand AssessmentSelectCommand { get; private set; }

        /// <summary>
        /// Read from LocalStorage on each get; no change notification is raised for it.
        /// </summary>
        public string StudentRealName => LocalStorage.GeneralRealName;

        private ObservableCollection<StudentAssessment> _GetAllStudentAssessmentList;
        public ObservableCollection<StudentAssessment> GetAllStudentAssessmentList
        {
            get => _GetAllStudentAssessmentList;
            set
            {
                if (_GetAllStudentAssessmentList == value) return;
                _GetAllStudentAssessmentList = value;
                OnPropertyChanged(nameof(GetAllStudentAssessmentList));
            }
        }

        private ObservableCollection<ExamQuestion> _assessmentQuestions;
        public ObservableCollection<ExamQuestion> AssessmentQuestions
        {
            get => _assessmentQuestions;
            set
            {
                if (_assessmentQuestions == value) return;
                _assessmentQuestions = value;
                OnPropertyChanged(nameof(AssessmentQuestions));
            }
        }

        public async Task GetAllStudentAssessmentDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        // Loads by the signed-in user's id from LocalStorage rather than by a
                        // passed id.
                        var result = await this._businessCode.GetAllStudentAssessmentApi(LocalStorage.GeneralUserId);
                        GetAllStudentAssessmentList = new ObservableCollection<StudentAssessment>(result.data);
                    }
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Where", "perform getAllStudentAssessment" },
                });

                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to get all student assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// Callers read AssessmentQuestions after awaiting this; that property is where the result
        /// lands.
        /// </summary>
        public async Task GetAllAssessmentQuestionDetail(string assessmentId)
        {
            // Cleared first, so a failed or offline load leaves no earlier assessment's questions.
            AssessmentQuestions = null;
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        // Stored before the request, so it holds the new id even if the load then
                        // fails.
                        LocalStorage.GeneralAssessmentId = assessmentId;
                        var result = await this._businessCode.GetAllAssessmentQuestionApi(assessmentId);
                        if (result.data != null)
                        {
                            // Drops questions with empty text or type and orders the rest by
                            // creation date. The query is lazy: it runs once for the loop and
                            // again when the collection is built. Both runs yield the same item
                            // objects, so the numbers set in the loop are kept.
                            var filteredQuestions = result.data
                                 .Where(x => !string.IsNullOrEmpty(x.question) && !string.IsNullOrEmpty(x.questionType))
                                 .OrderBy(x => x.createdDate);

                            questionCount = 0;
                            foreach (var item in filteredQuestions)
                            {
                                questionCount++;
                                // Example: the third kept question gets "Q3. ", and its combined
                                // text is "Q3. " plus a space plus the question, so two spaces
                                // separate the number from the text.
                                item.questionNumber = "Q" + questionCount + ". ";
                                item.questionWithNumber = item.questionNumber + " " + item.question;
                            }

                            // Left null when result.data is null, as when offline or on error.
                            AssessmentQuestions = new ObservableCollection<ExamQuestion>(filteredQuestions);
                        }

                        UserDialog.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }

            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync("Unable to get assessment questions", "Alert", "DISMISS");
            }
        }

        public void PageAppearing()
        {
            StudentMainPageCount = 0;
            questionCount = 0;
        }

        private async void AssessmentSelectedAction(StudentAssessment studentAssessment)
        {
            try
            {
                if (studentAssessment == null) return;

                // Only New, Submitted and Marked are handled; any other status does nothing.
                if (studentAssessment.assessmentStatus == StudentAssessmentStatus.New)
                {
                    if (studentAssessment.examType == AssessmentType.SelfCreated)
                    {
                        await GetAllAssessmentQuestionDetail(studentAssessment.assesmentId);
                        // Null: the load failed or was offline, and has said so.
                        if (AssessmentQuestions == null)
                            return;
                        // An empty list here means there were no questions, or every one lacked
                        // text or type.
                        if (AssessmentQuestions.Count == 0)
                        {
                            await UserDialog.AlertAsync("This assessment has no questions yet", "No questions");
                            return;
                        }

                        var question = AssessmentQuestions[0];
                        ContentPage page = null;
                        // The first question's type picks the page, and each page gets the
                        // questions copied into a List, starting at index 0.
                        if (question.questionType == QuestionType.MultipleChoices)
                        {
                            page = new StudentMultipleChoiceQuestion(AssessmentQuestions.ToList(), 0, studentAssessment);
                        }
                        else if (question.questionType == QuestionType.MatchTheBoxes)
                        {
                            page = new StudentMatchBoxQuestionPage(AssessmentQuestions.ToList(), 0, studentAssessment);
                        }
                        else if (question.questionType == QuestionType.TextBoxes)
                        {
                            page = new StudentTextBoxQuestionPage(AssessmentQuestions.ToList(), 0, studentAssessment);
                        }
                        if (page == null)
                        {
                            await UserDialog.AlertAsync("This assessment's first question cannot be shown", "Unknown question");
                            return;
                        }

                        // The exam counts as started only once its first page is ready.
                        LocalStorage.GeneralIsExamStarted = "True";
                        // Saved as the endDate's default string form.
                        LocalStorage.GeneralExamEndTime = studentAssessment.endDate.ToString();

                        // Pushed inside its own NavigationPage with the bar hidden, which gives
                        // the exam pages a separate navigation stack.
                        NavigationPage navigationPage = new NavigationPage(page);
                        NavigationPage.SetHasNavigationBar(navigationPage, false);

                        await Navigation.PushAsync(navigationPage);
                    }
                    else
                    {
                        await Navigation.PushAsync(new StudentAssessmentViewPage(studentAssessment));
                    }
                }
                else if (studentAssessment.assessmentStatus == StudentAssessmentStatus.Submitted)
                {
                    await UserDialog.AlertAsync("Please wait for your teacher to mark", "You have already submitted this assessment");
                }
                else if (studentAssessment.assessmentStatus == StudentAssessmentStatus.Marked)
                {
                    await UserDialog.AlertAsync("This assessment has been marked");
                }
            }
            catch (Exception ex)
            {

                // Errors are only tracked; no message is shown.
                Crashes.TrackError(ex);
            }
        }
    }
}
