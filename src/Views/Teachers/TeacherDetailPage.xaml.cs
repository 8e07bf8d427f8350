/*
 * Shows one teacher's details: the constructor loads the XAML, hands its content to the base page
 * and binds a view model built from the given teacher, whose page count resets on each appearance.
 */
using RallaTec.Models.Teacher;
using RallaTec.ViewModels.Teachers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Teachers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherDetailPage : ContentPageBase
    {
        TeacherDetailPageVM TeacherVM;

        public TeacherDetailPage(TeacherModel teacherDetail)
        {
            InitializeComponent();
            // MyContent is only set by InitializeComponent, so this assignment must come after it.
            PageContent = MyContent;
            BindingContext = TeacherVM = new TeacherDetailPageVM(Navigation, teacherDetail);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            TeacherVM.TeacherDetailPageCount = 0;
        }
    }
}
