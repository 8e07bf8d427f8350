using RallaTec.ViewModels.Assesment;
using RallaTec.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RallaTec.Resources;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.SfImageEditor.XForms;

namespace RallaTec.Views.Assesments
{
    public partial class AssessmentDetailPage : ContentPageBase
    {


        /// <summary>
        /// Builds the page from its markup at runtime, then binds the named grids; call before
        /// anything reads MyContent or framegrd.
        /// </summary>
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(AssessmentDetailPage));
            // Must follow LoadFromXaml, since names resolve only after the markup is loaded.
            MyContent = this.FindByName<Grid>("MyContent");
            framegrd = this.FindByName<Grid>("framegrd");
        }
    }
}
