/*
 * Holds one multiple-choice option for binding: text and value are plain properties, while
 * IsSwitchOn and IsSwitchOff raise change notifications through BindableObject.
 */
using Xamarin.Forms;

namespace RallaTec.ViewModels.AssessmentQuestion
{
    public class MultipleChoiceQuestionJson:BindableObject
    {
        /// <summary>
        /// Setting text or value after binding does not refresh the view, because they raise no
        /// notification.
        /// </summary>
        public string text { get; set; }
        public bool value { get; set; }

        private bool _IsSwitchOn;
        public bool IsSwitchOn
        {
            get { return _IsSwitchOn; }
            set
            {
                if (_IsSwitchOn != value)
                {
                    _IsSwitchOn = value;
                    OnPropertyChanged("IsSwitchOn");
                }
            }
        }

        private bool _IsSwitchOff;
        /// <summary>
        /// Kept separate from IsSwitchOn; nothing here keeps the two flags opposite.
        /// </summary>
        public bool IsSwitchOff
        {
            get { return _IsSwitchOff; }
            set
            {
                if (_IsSwitchOff != value)
                {
                    _IsSwitchOff = value;
                    OnPropertyChanged("IsSwitchOff");
                }
            }
        }
    }
}
