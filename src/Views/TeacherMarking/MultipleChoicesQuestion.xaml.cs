/*
 * Builds the page from its XAML, then binds it to a view model that receives the page's
 * navigation, the answer list, an index and the student assessment.
 */
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.TeacherMarking;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.TeacherMarking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleChoicesQuestion : ContentPageBase
	{
		public MultipleChoicesQuestion (List<StudentAssessmentAnswer> answers, int index, StudentAssessment studentAssessment)
		{
			InitializeComponent ();
            // Must run after InitializeComponent, which creates the XAML elements this line reads.
            PageContent = MyContent;
			BindingContext = new TeacherMarkingMultipleChoiceQuestionVM(Navigation, answers, index, studentAssessment);
		}
	}
}
