/*
 * Backs a page for adding an assessment: the constructor binds a view model built with the page's
 * navigation and hands it the assessment passed in. Each appearance loads the shared class list
 * and the assessment, and choosing a class copies its name and id into the view model.
 */
using RallaTec.ViewModels.Assesments;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.CustomControls;
using RallaTec.Models.Assessment;
using Microsoft.AppCenter.Crashes;
using RallaTec.Helpers;

namespace RallaTec.Views.Assesments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewAssessmentPage : ContentPageBase
    {
        AddNewAssessmentPageVM AddNewAssessmentVM;
        public AddNewAssessmentPage(AssessmentModel assessmentDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            AddNewAssessmentVM = new AddNewAssessmentPageVM(Navigation);
            BindingContext = AddNewAssessmentVM;
            AddNewAssessmentVM.AssessmentDetail = assessmentDetail;
        }
        protected async override void OnAppearing()
        {
            try
            {
                AddNewAssessmentVM.GetAllClassesList = Constants.GetAllClassList;

                await AddNewAssessmentVM.GetAssessment();
                // Reached only after the load succeeds; on any exception the error goes to App
                // Center crash reporting and the base call is skipped.
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        private void PckClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is CustomPicker)
            {
                AddNewAssessmentVM.ClassName = AddNewAssessmentVM.SelectedClasses.name;
                AddNewAssessmentVM.ClassId = AddNewAssessmentVM.SelectedClasses.id;
                LblClass.TextColor = Common.Colors.AppBlackColor;
            }
        }

        private void Class_Tapped(object sender, EventArgs e)
        {
            // Tapping the class row focuses the picker so that its selection list opens.
            PckClass.Focus();
        }
    }
}
