/*
 * Shows an assessment's questions: the constructor binds a view model built from the page's
 * Navigation and the assessment, and each appearance reloads the question list, then awaits the
 * detail fetch, reporting exceptions to App Center.
 */
using RallaTec.ViewModels.AssessmentQuestion;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.AssessmentQuestion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamQuestionPage : ContentPageBase
    {
        protected ExamQuestionPageVM ExamQuestionPageVM;
        public ExamQuestionPage(Models.Assessment.AssessmentModel assessment)
        {
            InitializeComponent();

            PageContent = MyContent;
            BindingContext = ExamQuestionPageVM = new ExamQuestionPageVM(Navigation, assessment);

        }

        protected async override void OnAppearing()
        {
            try
            {
                // A fresh collection each appearance, so earlier visits' items aren't kept.
                ExamQuestionPageVM.ExamQuestionModelList = new ObservableCollection<Models.ExamQuestionModel>(Models.ExamQuestionModel.ExamQuestionList());

                await ExamQuestionPageVM.GetAllAssessmentQuestionDetail();
                // Reached only if the fetch succeeds; any exception skips it.
                base.OnAppearing();

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
