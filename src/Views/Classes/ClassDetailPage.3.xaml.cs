using RallaTec.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RallaTec.Models;
using RallaTec.Resources;
using RallaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.ViewModels.Students;
using static Xamarin.Forms.Color;
using static RallaTec.Models.Student;
using ViewCell = Xamarin.Forms.ViewCell;

namespace RallaTec.Views.Classes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassDetailPage : ContentPageBase
    {
        /// <summary>
        /// Page shell whose layout and named elements come from the compiled XAML; no view model or
        /// message wiring is set up here.
        /// </summary>
        public ClassDetailPage()
        {
            // Must run first: it builds the markup tree and assigns named fields, which stay null
            // before this call.
            InitializeComponent();
        }
    }
}
