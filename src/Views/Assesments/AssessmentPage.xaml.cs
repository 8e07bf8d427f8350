/*
 * Shows a student's assessment PDF in a Syncfusion viewer and captures edited versions of it. The
 * constructor builds the view model, gives it a delegate that starts the viewer's save, and
 * subscribes to the save event. On appearing, the view model fetches the assessment and the viewer
 * loads its PDF stream. When a save starts, the edited stream goes to the platform ISave service
 * and its path is stored. The stream from ISave.GetFileStream is then Base64-encoded into the view
 * model's File.
 */
using RallaTec.Helpers;
using RallaTec.Interfaces;
using RallaTec.ViewModels.Assesments;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfPdfViewer.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace RallaTec.Views.Assesments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentPage : ContentPageBase
    {
        private ViewModels.Assesments.AssessmentPageVM AssessmentVM;
        private Models.StudentAssessment.StudentAssessment _assessmentDetail;
        public AssessmentPage(Models.StudentAssessment.StudentAssessment assessmentDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            //set up view model
            AssessmentVM = new AssessmentPageVM(Navigation, assessmentDetail);
            BindingContext = AssessmentVM;
            // Lets the view model start a save without holding the control; saving raises
            // DocumentSaveInitiated, handled below.
            AssessmentVM.SavePdfChanges = () => pdfViewerControl.SaveDocumentAsync();
            _assessmentDetail = assessmentDetail;
            pdfViewerControl.Toolbar.Enabled = true;
            pdfViewerControl.DocumentSaveInitiated += PdfViewerControl_DocumentSaveInitiated;
        }

        protected override async void OnAppearing()
        {
            try
            {
                // OnAppearing runs every time the page returns to view, so the count is reset
                // before reloading.
                AssessmentVM.AssessmentPageCount = 0;
                await AssessmentVM.GetAssessmentDetail();
                // An exception here skips base.OnAppearing and is only reported to App Center.
                pdfViewerControl.LoadDocument(AssessmentVM.PdfDocumentStream);
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void PdfViewerControl_DocumentSaveInitiated(object sender, DocumentSaveInitiatedEventArgs args)
        {
            try
            {
                // The as-cast passes null when the save stream is not a MemoryStream.
                var path = DependencyService.Get<ISave>().Save(args.SaveStream as System.IO.MemoryStream);
                LocalStorage.GeneralPDFPath = path;

                var fileStream = DependencyService.Get<ISave>().GetFileStream();
                byte[] buffer;
                // Copies the input stream into a byte array, then closes it.
                using (fileStream)
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    fileStream.CopyTo(memoryStream);
                    buffer = memoryStream.ToArray();
                }
                // File ends up holding the whole document as Base64 text.
                AssessmentVM.File = Convert.ToBase64String(buffer);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
