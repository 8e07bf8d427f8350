/*
 * Builds a page where the user picks a class, giving its view model the shared list of all classes
 * and preselecting the class passed in. Choosing a class sets the class label to the app's black
 * color, and tapping the class area focuses the picker.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.AssessmentQuestion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateMyExamPage : ContentPageBase
    {
        //ViewModel variable
        protected ViewModels.AssessmentQuestion.CreateMyExamPageVM CreateMyExamPageVM;
        public CreateMyExamPage(Models.Class.ClassModel classModel)
        {

            // Must run first, because it creates MyContent, LblClass and PckClass from the XAML.
            InitializeComponent();

            //Page Content
            PageContent = MyContent;

            //ViewModel initialization
            BindingContext = CreateMyExamPageVM = new ViewModels.AssessmentQuestion.CreateMyExamPageVM(Navigation);
            CreateMyExamPageVM.GetAllClassesList = Helpers.Constants.GetAllClassList;
            CreateMyExamPageVM.SelectedClasses = classModel;
        }

        private void PckClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is CustomControls.CustomPicker customPicker)
                {
                    LblClass.TextColor = Common.Colors.AppBlackColor;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center instead of crashing the page.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private void Class_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker lets a tap anywhere on the class area open it.
            PckClass.Focus();
        }
    }
}
