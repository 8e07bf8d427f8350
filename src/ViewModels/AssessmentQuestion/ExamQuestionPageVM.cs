/*
 * Lists the questions of one assessment and sends the user to the editor page that matches each
 * question's type. The constructor keeps the assessment. GetAllAssessmentQuestionDetail must be
 * awaited to fill GetAllAssessmnetQuestionResponseList from the business layer, with the valid
 * questions numbered by creation date. Adding shows an action sheet and opens an editor page with
 * the assessment and no question, while selecting opens one with the chosen question and no
 * assessment. Deleting calls the server first and only then drops the matching item from the shown
 * list, and failures are sent to App Center crash tracking rather than rethrown.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Models;
using RallaTec.Models.Assessment;
using RallaTec.Models.AssessmentQuestion;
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

namespace RallaTec.ViewModels.AssessmentQuestion
{
    public class ExamQuestionPageVM : BaseViewModel
    {
        public Command AddCommand { get; set; }
        public Command CreateQuestionsCommand { get; set; }
        public Command DeleteQuestionCommand { get; private set; }
        public ICommand QuestionSelectedCommand { get; private set; }


        /// <summary>
        /// Set once in the constructor; its id is the key for loading questions, and it is handed
        /// to every editor page opened through AddCommand.
        /// </summary>
        public AssessmentModel AssessmentDetail { get; private set; }

        /// <summary>
        /// Held as object because a bound selection can be any item; OnQuestionSelected casts it to
        /// ExamQuestion when the command runs.
        /// </summary>
        object _currentSelectedQuestion;
        public object CurrentSelectedQuestion
        {
            get
            {
                return _currentSelectedQuestion;
            }
            set
            {
                // This is a reference comparison, so selecting the same item again raises no
                // change events.
                if (value != _currentSelectedQuestion)
                {
                    OnPropertyChanging("CurrentSelectedQuestion");
                    _currentSelectedQuestion = value;
                    OnPropertyChanged("CurrentSelectedQuestion");
                }
            }
        }

        string _Title = "Exam Questions";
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

        ObservableCollection<ExamQuestionModel> _ExamQuestionModelList;
        public ObservableCollection<ExamQuestionModel> ExamQuestionModelList
        {
            get { return _ExamQuestionModelList; }
            set
            {
                if (_ExamQuestionModelList != value)
                {
                    _ExamQuestionModelList = value;
                    OnPropertyChanged("ExamQuestionModelList");
                }
            }
        }

        ObservableCollection<ExamQuestion> _GetAllAssessmnetQuestionResponseList;
        public ObservableCollection<ExamQuestion> GetAllAssessmnetQuestionResponseList
        {
            get { return _GetAllAssessmnetQuestionResponseList; }
            set
            {
                if (_GetAllAssessmnetQuestionResponseList != value)
                {
                    _GetAllAssessmnetQuestionResponseList = value;
                    OnPropertyChanged("GetAllAssessmnetQuestionResponseList");
                }
            }
        }

        public ExamQuestionPageVM(INavigation nav, AssessmentModel assessment) : base(nav)
        {
            AddCommand = new Command(OnAddCommandAsync);
            QuestionSelectedCommand = new Command(OnQuestionSelected);
            DeleteQuestionCommand = new Command<ExamQuestion>(DeleteQuestion);

            AssessmentDetail = assessment;
        }

        /// <summary>
        /// Reads CurrentSelectedQuestion when the command runs, so the binding must already have
        /// updated it. A question whose type matches none of the three checks pushes no page. If
        /// the selection is not an ExamQuestion, the cast gives null and the first type check
        /// throws; the catch logs that with a null questionId.
        /// </summary>
        private async void OnQuestionSelected()
        {
            ExamQuestion question = null;
            try
            {
                question = CurrentSelectedQuestion as ExamQuestion;
                if (question.questionType == QuestionType.MultipleChoices)
                {
                    await Navigation.PushAsync(new MultipleChoiceQuestion(null, question));
                }
                if (question.questionType == QuestionType.MatchTheBoxes)
                {
                    await Navigation.PushAsync(new MatchBoxQuestionPage(null, question));
                }
                if (question.questionType == QuestionType.TextBoxes)
                {
                    await Navigation.PushAsync(new TextBoxQuestionPage(null, question));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                                {"questionId", question?.id }
                });
            }
        }

        /// <summary>
        /// Any reply other than the three labels, such as Cancel, falls through without navigating.
        /// </summary>
        async void OnAddCommandAsync(object obj)
        {
            try
            {
                const String multipleChoices = "Multiple choices";
                const String matchTheBoxes = "Match the boxes";
                const String textBoxes = "Text boxes";

                // The null argument leaves the action sheet without a destructive button.
                var action = await UserDialog.ActionSheetAsync("Please select the type of question you would like to create", "Cancel", null, buttons: new String[] { multipleChoices, matchTheBoxes, textBoxes });

                if (action == multipleChoices)
                {
                    await Navigation.PushAsync(new MultipleChoiceQuestion(AssessmentDetail, null));
                }
                else if (action == matchTheBoxes)
                {
                    await Navigation.PushAsync(new MatchBoxQuestionPage(AssessmentDetail, null));
                }
                else if (action == textBoxes)
                {
                    await Navigation.PushAsync(new TextBoxQuestionPage(AssessmentDetail, null));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Several paths end without loading anything: offline shows an alert, and a null
        /// _businessCode or a null result.data leaves the current list as it is. The loading
        /// overlay is hidden in finally on every path.
        /// </summary>
        public async Task GetAllAssessmentQuestionDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        var result = await _businessCode.GetAllAssessmentQuestionApi(AssessmentDetail.id);
                        if (result.data != null)
                        {
                            int indexNo = 0;

                            // The query is deferred, so it is enumerated once by the numbering
                            // loop and again by the ObservableCollection constructor, and the
                            // numbers survive because both passes see the same ExamQuestion
                            // objects. Example: of four items, one has empty question text; the
                            // three valid ones, sorted by createdDate, become "Q1.", "Q2." and
                            // "Q3.", and the dropped item takes no number.
                            var questions = result.data.Where(x => (!string.IsNullOrEmpty(x.question) && !string.IsNullOrEmpty(x.questionType)))
                                                        .OrderBy(x => x.createdDate);
                            foreach (var question in questions)
                            {
                                question.questionNumber = $"Q{++indexNo}.";
                            }

                            GetAllAssessmnetQuestionResponseList = new ObservableCollection<ExamQuestion>(questions);
                        }
                    }
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The server delete is awaited before the local removal, so if it throws the item stays in
        /// the list. Matching by id rather than by reference removes the shown item even when
        /// examQuestion is a different instance.
        /// </summary>
        private async void DeleteQuestion(ExamQuestion examQuestion)
        {
            try
            {
                await _businessCode.DeleteQuestion(examQuestion.id);

                var question = GetAllAssessmnetQuestionResponseList.Where(x => x.id == examQuestion.id).FirstOrDefault();
                if (question != null)
                {
                    GetAllAssessmnetQuestionResponseList.Remove(question);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
