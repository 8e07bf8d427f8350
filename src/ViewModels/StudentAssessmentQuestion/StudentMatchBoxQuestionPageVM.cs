/*
 * Shows a matching question: a left column of PartA items and a right column of PartB items are
 * read from a stored JSON model, with an optional background photo fetched from the web service
 * base address. The constructor loads the content and plugs ProvideStudentAnswer into the base
 * class's GetStudentAnswer hook. That method depends on GetAnswerModel, which must be assigned
 * from outside before an answer is requested, to hand back the pairs the student made. A student
 * pair counts as correct when its PartA and PartB match ids appear together as one pair in the
 * key.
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
    public class StudentMatchBoxQuestionPageVM : StudentAssessmentQuestionBaseVM, IStudentMatchBoxQuestionPageVM
    {
        ImageSource _photo;
        bool _hasPhoto;
        
        public StudentMatchBoxQuestionPageVM(INavigation nav, List<ExamQuestion> questions, int index, Models.StudentAssessment.StudentAssessment assessment) : base(nav, questions, index, assessment)
        {
            // A blank or whitespace saved answer becomes null, so the ?? below falls back to
            // answerJson instead of passing the blank string on.
            if (string.IsNullOrWhiteSpace(Question.studentAnswerJson))
                Question.studentAnswerJson = null;

            SetContent(Question.studentAnswerJson ?? Question.answerJson);

            GetStudentAnswer = ProvideStudentAnswer;

            // The photo is optional; when there is no image path, HasPhoto stays false and Photo
            // stays null.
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
        private void SetContent(string json)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                MatchBoxModel = JsonConvert.DeserializeObject<MatchBoxModel>(Question.answerJson);
                // ListA keeps the key's order of PartA items, while ListB takes the RandomPartB
                // order, so the two columns are not lined up by position.
                ListA = new ObservableCollection<Object>(MatchBoxModel.Answers.Select(x => x.PartA));

                ListB = new ObservableCollection<Object>(MatchBoxModel.RandomPartB);
                
            }
            else
            {
                ListA = new ObservableCollection<object>();
                ListB = new ObservableCollection<object>();
            }
        }
        public MatchBoxModel MatchBoxModel { get; private set; }
        public ObservableCollection<Object> ListA { get; set; }
        public ObservableCollection<Object> ListB { get; set; }
        public Func<MatchBoxModel> GetAnswerModel { get; set; }

        /// <summary>
        /// Returns the number of student pairs found in the key, the key's pair count as the
        /// maximum, and the student's model as JSON. For example, a key of 4 pairs and a student
        /// model whose 4 pairs match ids on both sides for 3 of them gives (3, 4, json). Each
        /// student pair is checked on its own, so a correct pair listed twice scores twice.
        /// </summary>
        private (int score, int max, string answerJson) ProvideStudentAnswer()
        {
            // GetAnswerModel has no default value; if it is still null here, invoking it throws.
            var model = GetAnswerModel();
            var score = 0;
            var max = MatchBoxModel.Answers.Count;

            foreach (var item in model.Answers)
            {
                if (MatchBoxModel.Answers.Any(x => x.PartA.MatchId == item.PartA.MatchId && x.PartB.MatchId == item.PartB.MatchId))
                    score++;
            }

            var answerJson = JsonConvert.SerializeObject(model);

            return (score, max, answerJson);
        }
    }
}
