/*
 * Shows a Xamarin.Forms page for marking a match-box question, giving its view model the page's
 * Navigation, the answer list, an index and the student assessment.
 */
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.TeacherMarking;
using System.Collections.Generic;
using Xamarin.Forms;



namespace RallaTec.Views.TeacherMarking
{
    public partial class MatchBoxQuestion : ContentPageBase
    {

        public MatchBoxQuestion(
            List<StudentAssessmentAnswer> answers,
            int index,
            StudentAssessment studentAssessment)
        {
            InitializeComponent();

            // This must follow InitializeComponent, since MyContent, declared in the XAML, is only
            // set once the XAML has loaded.
            PageContent = MyContent;

            BindingContext = new TeacherMarkingMatchBoxQuestionVM(Navigation, answers, index, studentAssessment);
        }





    }

}
