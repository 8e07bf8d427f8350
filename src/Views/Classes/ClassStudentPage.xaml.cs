/*
 * Lists the students of one class and opens a student's detail page on tap. Each time the page
 * appears, the view model loads the students. Its ClassStudentPageCount is reset there and
 * incremented on tap, so only one detail page is pushed until this page shows again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.ViewModels.Classes;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Views.Students;
using Microsoft.AppCenter.Crashes;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassStudentPage : ContentPageBase
    {
        readonly ClassStudentsPageVM ClassStudentVM;
        public ClassStudentPage(ClassModel classDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            BindingContext = ClassStudentVM = new ClassStudentsPageVM(Navigation, classDetail);
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Resetting here re-enables taps after returning from a detail page.
                ClassStudentVM.ClassStudentPageCount = 0;
                await ClassStudentVM.GetStudentDetailByClassId();
            }
            catch (Exception ex)
            {
                // Load failures are reported to App Center instead of escaping the async void
                // handler.
                Crashes.TrackError(ex);
            }
        }
        private async void ClassStudent_Tapped(object sender, EventArgs e)
        {
            // A non-zero count ignores further taps made before the pushed page appears.
            if ((sender as Grid).BindingContext is GetStudentByClassId classStudentDetail && ClassStudentVM.ClassStudentPageCount == 0)
            {
                ClassStudentVM.ClassStudentPageCount++;
                await Navigation.PushAsync(new StudentDetailPage(classStudentDetail, ClassStudentVM.ClassDetail));
            }
        }
    }
}
