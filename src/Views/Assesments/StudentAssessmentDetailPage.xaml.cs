/*
 * Shows one student assessment's details: the constructor creates the view model, binds the page
 * to it and passes in the assessment and file string, then each appearance asks the view model to
 * load the detail.
 */
using RallaTec.ViewModels.Assesments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Assesments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentAssessmentDetailPage : ContentPageBase
    {
        StudentAssessmentDetailPageVM AssessmentVM;
        public StudentAssessmentDetailPage(Models.StudentAssessment.StudentAssessment assessmentDetail, string File)
        {
            InitializeComponent();

            PageContent = MyContent;
            AssessmentVM = new StudentAssessmentDetailPageVM(Navigation);
            BindingContext = AssessmentVM;
            AssessmentVM.AssessmentDetail = assessmentDetail;
            AssessmentVM.AssessmentBase64 = File;
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, not just the first, so the submit count starts from zero
            // again whenever the page is shown.
            AssessmentVM.SubmitCount = 0;
            AssessmentVM.GetAssessmentDetail();
            base.OnAppearing();
        }
    }
}
