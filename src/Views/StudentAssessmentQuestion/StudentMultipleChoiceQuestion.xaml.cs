/*
 * Shows one multiple-choice question from an assessment and lets the student pick a single option.
 * The constructor builds a view model from the page's navigation, the question list, the current
 * index and the student's assessment, and keeps it for the tap handler. Tapping an option restyles
 * every option in that view model's list so only matching ones look selected.
 */
using RallaTec.ViewModels.StudentAssessmentQuestion;
using System;
using System.Collections.Generic;
using RallaTec.Models.StudentAssessment;
using RallaTec.Models.AssessmentQuestion;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.StudentAssessmentQuestion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentMultipleChoiceQuestion : ContentPageBase
    {
        private StudentMultipleChoiceQuestionVM _vm;

        public StudentMultipleChoiceQuestion(List<ExamQuestion> questions, int index, StudentAssessment studentAssessment)
        {
            InitializeComponent();
            // MyContent exists only after InitializeComponent, so this hand-off to the base page
            // must follow it.
            PageContent = MyContent;
            BindingContext = _vm = new StudentMultipleChoiceQuestionVM(Navigation, questions, index, studentAssessment);
        }

        private void MultipleChoiceOption_Tapped(object sender, EventArgs e)
        {
            var tappedChoice = (sender as Xamarin.Forms.BindableObject).BindingContext as MultipleChoiceModel;
            // Options are matched by text, not reference, so every option whose text equals the
            // tapped one becomes selected; all others are cleared.
            foreach (var choice in _vm.MultipleChoiceQuestionList)
            {
                if (string.Compare(choice.text, tappedChoice.text) == 0)
                {
                    choice.BackgroundColor = StudentMultipleChoiceQuestionVM.LightGreen;
                    choice.TextColor = StudentMultipleChoiceQuestionVM.White;
                    choice.value = true;
                }
                else
                {
                    choice.BackgroundColor = StudentMultipleChoiceQuestionVM.White;
                    choice.TextColor = StudentMultipleChoiceQuestionVM.Black;
                    choice.value = false;
                }
            }
        }
    }
}
