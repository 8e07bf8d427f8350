using System;
using RallaTec.Models.Class;
using RallaTec.Models.ClassDocument;
using RallaTec.Models.Student;
using RallaTec.Models.StudentAssessment;
using RallaTec.Resx;
using RallaTec.ViewModels.Students;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Students
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentDetailPage : ContentPageBase
    {
        #region Private Members  

        StudentDetailPageVM StudentVM;
        #endregion

        #region Constructor  
        /// <summary>
        /// Takes the pupil and class the page shows; both are handed to the view model before the
        /// page first appears, so its load calls in OnAppearing have them to work with.
        /// </summary>
        public StudentDetailPage(GetStudentByClassId studentDetail,ClassModel classDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            StudentVM = new StudentDetailPageVM(Navigation);
            BindingContext = StudentVM;
            StudentVM.StudentDetail = studentDetail;
            StudentVM.ClassDetail = classDetail;
        }
        #endregion

        #region Page Life Cycle Method  
        /// <summary>
        /// Runs each time the page is shown, so returning from an opened assessment reloads the
        /// pupil and the assessment list.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //Intialize Count
            StudentVM.StudentDetailPageCount = 0;
            StudentVM.GetStudent();
            await StudentVM.GetAllStudentAssessmentDetail();
        }
        #endregion

        #region Tap Events
        /// <summary>
        /// The sender is expected to be a Grid whose BindingContext is the tapped
        /// StudentAssessment; any other sender, or a failure in the command, is caught and reported
        /// rather than crashing the page.
        /// </summary>
        private void ClassAssessment_Tapped(object sender, EventArgs e)
        {
            try
            {
                StudentAssessment selectedClassAssessment = (sender as Grid).BindingContext as StudentAssessment;
                if (selectedClassAssessment == null)
                    return;

                StudentVM.OpenAssessment.Execute(selectedClassAssessment);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        #endregion

    }
}
