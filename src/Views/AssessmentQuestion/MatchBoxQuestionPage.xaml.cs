/*
 * Shows one match-box exam question by loading the page's XAML, handing its content to the base
 * page, and binding a view model built from the assessment, question and navigation.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.ViewModels.AssessmentQuestion;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.Models.Assessment;

namespace RallaTec.Views.AssessmentQuestion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchBoxQuestionPage : ContentPageBase
    {
        protected MatchBoxQuestionPageVM MatchBoxQuestionPageVM { get; private set; }

        public MatchBoxQuestionPage(AssessmentModel AssessmentDetail, ExamQuestion examQuestion)
        {
            InitializeComponent();
            // This must follow InitializeComponent, which assigns the named MyContent element from
            // the XAML.
            PageContent = MyContent;
            // The view model is also kept in a protected property so derived pages can use it
            // without casting BindingContext.
            BindingContext = MatchBoxQuestionPageVM = new MatchBoxQuestionPageVM(Navigation, AssessmentDetail, examQuestion);
        }
    }
}
