using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.StudentAssessmentQuestion;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.StudentAssessmentQuestion
{
    /// <summary>
    /// Last page of an own exam, shown after its last question: Submit sends the assessment, OK
    /// returns to the student's list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamSubmittedPage : ContentPageBase
    {
        private StudentSubmittedVM _vm;

        public ExamSubmittedPage(StudentAssessment studentAssessment)
        {
            InitializeComponent();
            // MyContent is the named inner Grid from the XAML.
            PageContent = MyContent;
            BindingContext = _vm = new StudentSubmittedVM(studentAssessment);
        }
    }
}
