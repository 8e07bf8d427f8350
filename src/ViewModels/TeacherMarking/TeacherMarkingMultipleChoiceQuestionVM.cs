/*
 * Shows a student's multiple-choice selection for marking. The options come from the student's
 * answer JSON, not the question's. Selected options get a green background with white text, and
 * the rest get white with black text. The optional background image is loaded from the service
 * base URI plus the answer's relative URL, and HasPhoto is set.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace RallaTec.ViewModels.TeacherMarking
{
    public class TeacherMarkingMultipleChoiceQuestionVM : TeacherMarkingViewModelBase
    {
        /// <summary>
        /// Hex color strings written into each option's BackgroundColor and TextColor.
        /// </summary>
        public const string LightGreen = "#4CD964";
        public const string White = "#FFFFFF";
        public const string Black = "#000000";

        private ImageSource _photo;

        public TeacherMarkingMultipleChoiceQuestionVM(INavigation nav, List<StudentAssessmentAnswer> answers, int index, RallaTec.Models.StudentAssessment.StudentAssessment studentAssessment) : base(nav, answers, index, studentAssessment)
        {
            // The list comes from StudentAnswerJson, so the options and their value flags are
            // those saved with the student's answer. This class always passes true for
            // showSelection.
            SetContent(CurrentAnswer.StudentAnswerJson, true);

            if (!string.IsNullOrWhiteSpace(CurrentAnswer?.BackgroundImageUrl))
            {
                HasPhoto = true;
                var uri = Services.WebServiceDetails.BaseUri + CurrentAnswer.BackgroundImageUrl;

                // new Uri throws if the concatenated base URI and relative URL do not form a valid
                // absolute URI.
                Photo = ImageSource.FromUri(new System.Uri(uri));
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
        /// Stays null when the student answer JSON is empty, because SetContent returns early.
        /// There is no change notification.
        /// </summary>
        public ObservableCollection<MultipleChoiceModel> MultipleChoiceQuestionList { get; private set; }

        private void SetContent(string json, bool showSelection)
        {
            if (string.IsNullOrWhiteSpace(json)) return;

            var model = JsonConvert.DeserializeObject<IList<MultipleChoiceModel>>(json);

            // Example: an item whose value is true gets "#4CD964" as its background and "#FFFFFF"
            // as its text color.
            if (showSelection)
            {
                foreach (var item in model)
                {
                    if (item.value)
                    {
                        item.BackgroundColor = TeacherMarkingMultipleChoiceQuestionVM.LightGreen;
                        item.TextColor = TeacherMarkingMultipleChoiceQuestionVM.White;
                    }
                    else
                    {
                        item.BackgroundColor = TeacherMarkingMultipleChoiceQuestionVM.White;
                        item.TextColor = TeacherMarkingMultipleChoiceQuestionVM.Black;
                    }
                }
            }
            
            // The colors are set on the deserialized items before they are wrapped, so the
            // collection holds the already-colored models.
            MultipleChoiceQuestionList = new ObservableCollection<MultipleChoiceModel>(model);
        }
    }
}
