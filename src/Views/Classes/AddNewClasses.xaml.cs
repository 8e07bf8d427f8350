/*
 * Code-behind for a page that adds or edits a class. The constructor builds a view model from the
 * given class and update flag, binds it, and hands the XAML content to the base page. Each time
 * the page appears it loads teachers, and tap and picker events open the pickers or restore the
 * label colours.
 */
using System;
using RallaTec.Common;
using RallaTec.CustomControls;
using RallaTec.Helpers;
using RallaTec.ViewModels.Classes;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewClasses : ContentPageBase
    {
        #region References
        private readonly AddNewClassPageVM AddNewClassVM = null;
        #endregion
        public AddNewClasses(Models.Class.ClassModel classDetail, bool isUpdate = true)
        {
            InitializeComponent();
            this.PageContent = MyContent;
            // One instance serves as both the binding context and the field that OnAppearing uses,
            // so the bindings and the teacher load share state.
            BindingContext = AddNewClassVM = new AddNewClassPageVM(Navigation, classDetail, isUpdate);
        }

        protected override async void OnAppearing()
        {
            // Teachers reload on every appearance, and base.OnAppearing runs only after this load
            // finishes.
            await AddNewClassVM.GetAllTeachersDetail();
            base.OnAppearing();
        }

        #region Events
        private void DtPckStartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            LblStartDate.TextColor = Colors.AppBlackColor; ;
        }

        private void StartDate_Tapped(object sender, EventArgs e)
        {
            // Tapping the row opens the date picker by giving it focus.
            DtPckStartDate.Focus();
        }
        private void Teacher_Tapped(object sender, EventArgs e)
        {
            PckTeacher.Focus();
        }
        private void PckTeacher_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The label colour changes only when the sender is a CustomPicker.
            if (sender is CustomPicker picker)
            {
                LblTeacher.TextColor = Colors.AppBlackColor;
            }
        }

        private void DtPckStartDate_Unfocused(object sender, FocusEventArgs e)
        {
            LblStartDate.TextColor = Colors.AppBlackColor;
        }
        #endregion

    }
}
