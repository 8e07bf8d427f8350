/*
 * Read-only view of a student's match-box answer, used for marking. The question's answer JSON
 * fills ListA with the left-hand items, in pair order, and ListB with the shuffled right-hand
 * items. The student's answer JSON fills Connections, mapping each chosen PartA to its PartB. When
 * the answer has a background image URL, HasPhoto is set and Photo loads from the service base URI
 * plus that URL.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace RallaTec.ViewModels.TeacherMarking
{
    public class TeacherMarkingMatchBoxQuestionVM : TeacherMarkingViewModelBase
    {
        /// <summary>
        /// Keyed by PartA. Dictionary.Add throws on a repeated PartA in the student's answer, which
        /// aborts the constructor.
        /// </summary>
        public Dictionary<object, object> Connections { get; set; } = new Dictionary<object, object>();

        private ImageSource _photo;



        public TeacherMarkingMatchBoxQuestionVM(INavigation nav, List<StudentAssessmentAnswer> answers, int index, RallaTec.Models.StudentAssessment.StudentAssessment studentAssessment) 
            : base(nav, answers, index, studentAssessment)
        {
            // Runs before the student answer is read, so ListA and ListB exist even when the
            // student gave no answer.
            SetContent(CurrentAnswer.AnswerJson);

            if (!string.IsNullOrWhiteSpace(CurrentAnswer.StudentAnswerJson))
            {
                StudentAnswer = JsonConvert.DeserializeObject<MatchBoxModel>(CurrentAnswer.StudentAnswerJson);

                // A null or empty Answers list leaves Connections empty.
                if (StudentAnswer?.Answers?.Count > 0)
                {
                    foreach (var answer in StudentAnswer.Answers)
                    {
                        Connections.Add(answer.PartA, answer.PartB);
                    }
                }
            }


            if (!string.IsNullOrWhiteSpace(CurrentAnswer?.BackgroundImageUrl))
            {
                HasPhoto = true;
                // Built by plain string concatenation. new Uri throws UriFormatException if the
                // result is not a valid absolute URI.
                var uri = Services.WebServiceDetails.BaseUri + CurrentAnswer.BackgroundImageUrl;

                Photo = ImageSource.FromUri(new Uri(uri));
            }
        }

        public ImageSource Photo
        {
            get
            {
                return _photo;
            }
            set
            {
                if (_photo != value)
                {
                    _photo = value;
                    OnPropertyChanged(nameof(Photo));
                }
            }
        }

        private bool _hasPhoto = false;
        public bool HasPhoto
        {
            get
            {
                return _hasPhoto;
            }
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
        /// Set only by SetContent during construction, with no change notification.
        /// </summary>
        public ObservableCollection<object> ListA { get; set; }
        public ObservableCollection<object> ListB { get; set; }

        public MatchBoxModel StudentAnswer { get; private set; }


        private void SetContent(string json)
        {
            // Empty or whitespace JSON gives two empty lists instead of null.
            if (!string.IsNullOrWhiteSpace(json))
            {
                var model = JsonConvert.DeserializeObject<MatchBoxModel>(json);

                ListA = new ObservableCollection<object>(
                    model.Answers.Select(x => x.PartA)
                );
                // The right column takes RandomPartB's order, not the pair order. This means a row
                // in ListA need not line up with its match in ListB.
                ListB = new ObservableCollection<object>(model.RandomPartB);
            }
            else
            {
                ListA = new ObservableCollection<object>();
                ListB = new ObservableCollection<object>();
            }
        }
    }
}
