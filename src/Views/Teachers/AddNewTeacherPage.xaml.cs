using System;
using RallaTec.CustomControls;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models.Teacher;
using RallaTec.ViewModels.Teachers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Teachers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewTeacherPage : ContentPageBase
    {
        AddNewTeacherPageVM AddNewTeacherVM;
        public AddNewTeacherPage(TeacherModel teacherDetail, bool isUpdate)
        {
            InitializeComponent();
            this.PageContent = MyContent;
            // The view model receives this page's Navigation, so it must be created here in the
            // constructor after InitializeComponent, not in XAML.
            BindingContext = AddNewTeacherVM = new AddNewTeacherPageVM(Navigation, teacherDetail, isUpdate);
            AddNewTeacherVM.ClassList = Constants.GetAllClassList;
        }
        #region Event

        private void DtPckJoin_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The label starts in a lighter color; darkening it once a date is picked signals that
            // a value is set.
            LblEndDate.TextColor = Colors.AppBlackColor;
        }

        void EndDate_Tapped(object sender, EventArgs e)
        {
            // Focusing the hidden date picker opens its dialog, so tapping the label acts as
            // opening the picker.
            DtPckjoin.Focus();
        }

        private void PckClass_SelectedIndexChanged(object sender,EventArgs e)
        {
            // Only a CustomPicker sender darkens the class label.
            if (sender is CustomPicker picker)
            {
                LblClass.TextColor = Colors.AppBlackColor;
            }
        }

        void Class_Tapped(object sender, EventArgs e)
        {
            PckClass.Focus();
        }
        #endregion 
    }
}
