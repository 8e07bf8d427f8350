/*
 * Page that lists assessments for one class: the constructor binds a view model built from the
 * page's navigation and the given class, and each time the page appears it resets that view
 * model's page count and reloads the assessments.
 */
using RallaTec.Models.Class;
using RallaTec.ViewModels.Classes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassAssessmentPage : ContentPageBase
    {
        ClassAssessmentPageVM ClassAssessmentVM;
        public ClassAssessmentPage(ClassModel classDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            this.BindingContext = ClassAssessmentVM = new ClassAssessmentPageVM(this.Navigation, classDetail);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The count is cleared before the fetch, so each reappearance starts again from zero
            // instead of continuing from the previous visit's count.
            ClassAssessmentVM.ClassAssessmentPageCount = 0;
            await ClassAssessmentVM.GetAllAssessmentByClassId();
        }
    }
}
