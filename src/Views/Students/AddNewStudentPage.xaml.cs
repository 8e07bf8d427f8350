using System;
using RallaTec.ViewModels.Students;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Students
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewStudentPage : ContentPageBase
    {
        AddNewStudentPageVM AddNewStudentVM;
        public AddNewStudentPage(Models.Student.GetStudentByClassId studentDetail, Models.Class.ClassModel classDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            AddNewStudentVM = new AddNewStudentPageVM(Navigation);
            BindingContext = AddNewStudentVM;
            AddNewStudentVM.StudentDetail = studentDetail;
            AddNewStudentVM.ClassDetail = classDetail;
             // classDetail must not be null here, or the constructor throws before the page is
             // shown.
             AddNewStudentVM.ClassName = classDetail.name;
            }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including returning from pages pushed on top, so the
            // student list reloads each time.
            AddNewStudentVM.GetStudents();
        }
        private void DtPckDOB_DateSelected(object sender, DateChangedEventArgs e)
        {
            // ToShortDateString follows the device's current culture, so the stored DOB text
            // format differs between locales.
            AddNewStudentVM.DOB = DtPckDOB.Date.ToShortDateString();
            LblStartDate.TextColor = Common.Colors.AppBlackColor;
        }
        private void DtPckJoin_DateSelected(object sender, DateChangedEventArgs e)
        {
            AddNewStudentVM.JoinDate = DtPckjoin.Date.ToShortDateString();
            LblEndDate.TextColor = Common.Colors.AppBlackColor;
        }
        private void DOB_Tapped(object sender, EventArgs e)
        {
            DtPckDOB.Focus();
        }

        private void EndDate_Tapped(object sender, EventArgs e)
        {
            DtPckjoin.Focus();
        }

        /// <summary>
        /// DateSelected fires only when the date changes, so this records DOB even when the user
        /// confirms the preselected date.
        /// </summary>
        private void DtPckDOB_Unfocused(object sender, FocusEventArgs e)
        {            
            AddNewStudentVM.DOB = DtPckDOB.Date.ToShortDateString();
            LblStartDate.TextColor = Common.Colors.AppBlackColor;
        }
    }
}
