/*
 * Represents one option of a multiple-choice question. It is a BindableObject so the UI follows
 * its state. Each option gets a short random Id when created. Its selection flag, two switch flags
 * and two color strings each raise PropertyChanged only when the new value differs, so assigning
 * the same value twice causes no extra notification. The two switch flags are separate fields, and
 * nothing here keeps them opposite.
 */
using System;
using Xamarin.Forms;


namespace RallaTec.Models.AssessmentQuestion
{
    public class MultipleChoiceModel : BindableObject
    {
        public MultipleChoiceModel()
        {

            // Keeps the last six characters of a new Guid string as a short id that tells options
            // apart.
            Id = System.Guid.NewGuid().ToString().Substring(30);
        }

        public string Id { get; set; }
        public string text { get; set; }
        private bool _value;
        public bool value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    // The name passed must match the property name exactly, or bindings to value
                    // are not refreshed.
                    OnPropertyChanged("value");
                }
            }
        }
        private bool _IsSwitchOn;
        public bool IsSwitchOn
        {
            get => _IsSwitchOn;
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
        public bool IsSwitchOff
        {
            get => _IsSwitchOff;
            set
            {
                if (_IsSwitchOff != value)
                {
                    _IsSwitchOff = value;
                    OnPropertyChanged("IsSwitchOff");
                }
            }
        }
        private string _BackgroundColor;
        public string BackgroundColor
        {
            get => _BackgroundColor;
            set
            {
                if (_BackgroundColor != value)
                {
                    _BackgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }
        private string _TextColor;
        public string TextColor
        {
            get => _TextColor;
            set
            {
                if (_TextColor != value)
                {
                    _TextColor = value;
                    OnPropertyChanged("TextColor");
                }
            }
        }
    }
}
