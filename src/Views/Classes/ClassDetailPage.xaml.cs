using RallaTec.Models.Class;
using RallaTec.Repositories;
using RallaTec.ViewModels.Classes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassDetailPage : ContentPageBase
    {
        ClassDetailPageVM ClassDetailVM;
        public ClassDetailPage(ClassModel classDetail)
        {
            // Must run before MyContent is read, because XAML-named elements stay null until the
            // component is initialized.
            InitializeComponent();

            PageContent = MyContent;
            this.BindingContext = ClassDetailVM = new ClassDetailPageVM(this.Navigation, classDetail);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including returning from a pushed page, so the count
            // restarts each visit.
            this.ClassDetailVM.ClassDetailPageCount = 0;
        }
    }
}
