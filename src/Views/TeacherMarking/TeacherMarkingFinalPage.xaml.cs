/*
 * Shows the final step of teacher marking and submits through its view model as soon as the page
 * appears; the constructor hands the answers, assessment and this page's navigation to the view
 * model.
 */
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.TeacherMarking;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.TeacherMarking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherMarkingFinalPage : ContentPageBase
    {
        TeacherMarkingFinalPageVM _vm;
        public TeacherMarkingFinalPage(List<StudentAssessmentAnswer> answers, StudentAssessment studentAssessment)
        {
            InitializeComponent();
            PageContent = MyContent;
            BindingContext = _vm = new TeacherMarkingFinalPageVM(this.Navigation, answers, studentAssessment);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing can fire again when the page becomes visible again, so Submit can run
            // more than once.
            await _vm.Submit();
        }
    }
}
