/*
 * Shows a multiple-choice question as a list of options, each with a text and a boolean value
 * flag. The options are decoded from the student's saved answer, or from the key with every flag
 * cleared when nothing is saved. A saved answer is redrawn with chosen options green on white text
 * and the rest white with black text. ProvideStudentAnswer, hooked into the base class's
 * GetStudentAnswer, compares the current list with the key by position and returns score, maximum
 * and the list as JSON. An optional background photo is loaded from the web service base address.
 */
using RallaTec.Common;
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace RallaTec.ViewModels.StudentAssessmentQuestion
{
    public class StudentMultipleChoiceQuestionVM : StudentAssessmentQuestionBaseVM
    {
        /// <summary>
        /// These hex colour strings are assigned to each option's BackgroundColor and TextColor
        /// when a saved answer is shown.
        /// </summary>
        public const string LightGreen = "#4CD964";
        public const string White = "#FFFFFF";
        public const string Black = "#000000";
        ImageSource _photo;
        bool _hasPhoto;

        public StudentMultipleChoiceQuestionVM(INavigation nav,List<ExamQuestion> questions, int index, Models.StudentAssessment.StudentAssessment studentAssessment) : base(nav, questions, index, studentAssessment)
        {
            GetStudentAnswer = ProvideStudentAnswer;

            // A blank saved answer becomes null here, so both the ?? fallback and the
            // showSelection flag on the next call treat it as no saved answer.
            if (string.IsNullOrWhiteSpace(Question.studentAnswerJson))
                Question.studentAnswerJson = null;

            // showSelection is true only when a saved answer exists, so colours reflect the
            // student's own choices and never the key's correct flags.
            SetContent(Question.studentAnswerJson ?? Question.answerJson, Question.studentAnswerJson != null);
            if (!string.IsNullOrWhiteSpace(Question?.backgroundImageUrl))
            {
                HasPhoto = true;
                var uri = WebServiceDetails.BaseUri + Question.backgroundImageUrl;

                Photo = ImageSource.FromUri(new Uri(uri));
            }
        }

        public ImageSource Photo
        {
            get { return _photo; }
            set
            {
                if (_photo != value)
                {
                    _photo = value;
                    OnPropertyChanged(nameof(Photo));
                }
            }
        }

        public bool HasPhoto
        {
            get { return _hasPhoto; }
            set
            {
                if (_hasPhoto != value)
                {
                    _hasPhoto = value;
                    OnPropertyChanged(nameof(HasPhoto));
                }
            }
        }

        /// <summary>
        /// This list is bound to the view. SetContent replaces it as a whole, and
        /// ProvideStudentAnswer reads it back, so its option objects carry the student's current
        /// value flags.
        /// </summary>
        ObservableCollection<MultipleChoiceModel> _MultipleChoiceQuestionList;

        ObservableCollection<MultipleChoiceModel> _TempMultipleChoiceQuestionList;

        ObservableCollection<ExamQuestion> _GetAllAssessmentQuestion;
        public ObservableCollection<MultipleChoiceModel> MultipleChoiceQuestionList
        {
            get { return _MultipleChoiceQuestionList; }
            set
            {
                if (_MultipleChoiceQuestionList != value)
                {
                    _MultipleChoiceQuestionList = value;
                    OnPropertyChanged(nameof(MultipleChoiceQuestionList));
                }
            }
        }
        public ObservableCollection<MultipleChoiceModel> TempMultipleChoiceQuestionList
        {
            get { return _TempMultipleChoiceQuestionList; }
            set
            {
                if (_TempMultipleChoiceQuestionList != value)
                {
                    _TempMultipleChoiceQuestionList = value;
                    OnPropertyChanged(nameof(TempMultipleChoiceQuestionList));
                }
            }
        }
        public ObservableCollection<ExamQuestion> GetAllAssessmentQuestion
        {
            get { return _GetAllAssessmentQuestion; }
            set
            {
                if (_GetAllAssessmentQuestion != value)
                {
                    _GetAllAssessmentQuestion = value;
                    OnPropertyChanged(nameof(GetAllAssessmentQuestion));
                }
            }
        }
        private void SetContent(string json, bool showSelection)
        {
            // When the JSON is empty, MultipleChoiceQuestionList is left unassigned, which means
            // null.
            if (string.IsNullOrWhiteSpace(json))
                return;

            var options = JsonConvert.DeserializeObject<IList<MultipleChoiceModel>>(json);

            if (showSelection)
            {
                foreach (var item in options)
                {
                    if (item.value)
                    {
                        item.BackgroundColor = LightGreen;
                        item.TextColor = White;
                    }
                    else
                    {
                        item.BackgroundColor = White;
                        item.TextColor = Black;
                    }
                }
            }
            else
            {
                // Options from the key start unchosen, so its correct flag is not taken as the
                // student's choice.
                foreach (var item in options)
                    item.value = false;
            }
            MultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(options);
        }
        /// <summary>
        /// Scoring is positional: option i of the current list is compared with option i of the
        /// key, and scores only when the texts match and both are flagged true. The maximum is the
        /// key's option count, not its number of correct options. For example, key [A:true,
        /// B:false, C:true] with student [A:true, B:true, C:false] gives score 1 and max 3. A
        /// wrongly chosen option takes nothing off.
        /// </summary>
        private (int score, int max, string answerJson) ProvideStudentAnswer()
        {
            var answers= JsonConvert.DeserializeObject<List<MultipleChoiceModel>>(Question.answerJson);
            var selectedAnswers = MultipleChoiceQuestionList.ToList();

            var score = 0;
            var max = answers.Count;
            // Only the shorter list's length is walked, so lists of different lengths never index
            // past either end.
            for (int i = 0, l= Math.Min(answers.Count, selectedAnswers.Count); i < l; i++)
            {
                if (answers[i].text == selectedAnswers[i].text && selectedAnswers[i].value && answers[i].value)
                    score++;
            }
            // The student's list is serialised with its value flags, so reloading it with
            // showSelection true can colour the chosen options.
            var answerJson = JsonConvert.SerializeObject(selectedAnswers);

            return (score, max, answerJson);
        }
    }
}
