/*
 * Shows one assessment's details through a view model built from the passed assessment and the
 * page's Navigation. Each appearance resets the view model's counter and reloads the details, and
 * tapping questions pushes an exam question page for the view model's current assessment, sending
 * any failure to App Center.
 */
using System;
using RallaTec.ViewModels.Assesments;
using RallaTec.Models.Assessment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.Views.AssessmentQuestion;


using Microsoft.AppCenter.Crashes;
namespace RallaTec.Views.Assesments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentDetailPage : ContentPageBase
    {
        AssessmentDetailPageVM AssessmentVM;

        #region Constructor
        public AssessmentDetailPage(AssessmentModel assessmentDetail)
        {
            InitializeComponent();
            // This must follow InitializeComponent, which is what sets MyContent.
            PageContent = MyContent;
            BindingContext = AssessmentVM = new AssessmentDetailPageVM(Navigation, assessmentDetail);
        }
        #endregion

        #region Overridden Methods
        protected override void OnAppearing()
        {
            AssessmentVM.AssessmentDetailPageCount = 0;
            AssessmentVM.GetAssessmentDetail();
            base.OnAppearing();
        }
        #endregion


        #region Methods
        /// <summary>
        /// An async void handler has no task for callers to observe, so PushAsync failures are
        /// caught here.
        /// </summary>
        async void Questions_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new ExamQuestionPage(AssessmentVM.AssessmentDetail));
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        private void __InitComponentRuntime()
        {
            // The named grids can only be looked up after the XAML has been loaded.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(AssessmentDetailPage));
            MyContent = this.FindByName<Grid>("MyContent");
            framegrd = this.FindByName<Grid>("framegrd");
        }
    }
}
