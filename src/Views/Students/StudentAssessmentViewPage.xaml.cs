/*
 * Shows a student's assessment PDF in an editable viewer and submits the edited document. The
 * constructor binds the view model and subscribes to the viewer's save event. OnAppearing has the
 * view model fetch the assessment and then loads its PDF stream. Submit_Tapped confirms with the
 * user, rejects assessments that are already submitted or marked, and triggers a save. The save
 * handler writes the file through the ISave service and stores its bytes as Base64 in
 * StudentVM.File. Submit then updates the assessment only when File is non-empty and the status is
 * New.
 */
using RallaTec.BusinessCode;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Interfaces;
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.Students;
using RallaTec.Views.Students;
using Microsoft.AppCenter.Crashes;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Syncfusion.SfPdfViewer.XForms;
using Application = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application;

namespace RallaTec.Views.Students
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentAssessmentViewPage : ContentPageBase
    {
        StudentAssessmentPageVM StudentVM;
        IxbebexDatabase IxbebexDB;
        StudentAssessment _StudentAssessmentDetail;


        public StudentAssessmentViewPage(StudentAssessment StudentAssessmentDetail)
        {
            InitializeComponent();
            PageContent = MyContent;
            IxbebexDB = new IxbebexDatabase();
            _StudentAssessmentDetail = StudentAssessmentDetail;
            // create viewmodel object
            StudentVM = new StudentAssessmentPageVM(this.Navigation, StudentAssessmentDetail);
            this.BindingContext = StudentVM;

            pdfViewerControl.Toolbar.Enabled = true;

            // A New assessment being opened sets a general "started" flag in local storage.
            if (_StudentAssessmentDetail.assessmentStatus == StudentAssessmentStatus.New)
            {
                LocalStorage.GeneralIsAssesmentStarted = "True";
            }
            // After this subscription, saves from the viewer toolbar and from SavePdfChanges both
            // go through the handler that fills StudentVM.File.
            pdfViewerControl.DocumentSaveInitiated += PdfViewerControl_DocumentSaveInitiated;
        }

        /// <summary>
        /// Load pdf document stream when this page appears
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Any failure while fetching or loading is reported to App Center and swallowed, so
            // the page stays open without a document.
            try
            {
                //Get assessment detail.
                await StudentVM.GetAssessmentDetail();

                //Load the PDF document into the PDF viewer.
                pdfViewerControl.LoadDocument(StudentVM.PdfDocumentStream);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }


        }

        /// <summary>
        /// Document Save Intiated event is executed when the PDF document is saved, and the resultant document can be obtained as a Stream in the DocumentSaveInitiatedEventArgs.
        /// </summary>
        private void PdfViewerControl_DocumentSaveInitiated(object sender, DocumentSaveInitiatedEventArgs args)
        {
            // The saved file's path is kept in local storage, and the service's file stream is
            // then read back below.
            string filePath = DependencyService.Get<ISave>().Save(args.SaveStream as MemoryStream);

            // save pdf path in local storage
            LocalStorage.GeneralPDFPath = filePath;

            MemoryStream stream = DependencyService.Get<ISave>().GetFileStream();

            // Copying into a new MemoryStream gives a complete byte array for Base64 encoding.
            byte[] bytes;
            using (MemoryStream memStream = new MemoryStream())
            {
                stream.CopyTo(memStream);
                bytes = memStream.ToArray();
            }

            // The Base64 content is the value Submit_Tapped checks before updating the assessment.
            StudentVM.File = Convert.ToBase64String(bytes);

        }

        private async void Submit_Tapped(object sender, EventArgs e)
        {

            // The dialog's boolean result is mapped to "YES" or "NO", and only "NO" stops the
            // submit.
            string Result = await UserDialogs.Instance.ConfirmAsync("Are you sure, you want to submit this assessment ?", null, "YES", "NO") ? "YES" : "NO";

            if (Result == "NO")
            {
                return;
            }
            // Submitted and Marked assessments are rejected before any save happens.
            if (_StudentAssessmentDetail.assessmentStatus == StudentAssessmentStatus.Submitted)
            {
                await UserDialogs.Instance.AlertAsync("This assessment is already submitted.", "Alert", "Ok");
                return;
            }
            if (_StudentAssessmentDetail.assessmentStatus == StudentAssessmentStatus.Marked)
            {
                await UserDialogs.Instance.AlertAsync("This assessment is already Checked.", "Alert", "Ok");
                return;
            }

            //save pdf to filecontent
            await SavePdfChanges();

            // File is set only by the save handler, so an empty value shows this alert and also
            // skips the update below.
            if (string.IsNullOrEmpty(StudentVM.File))
            {
                await UserDialogs.Instance.AlertAsync("Please save your changes first.", "Alert", "Ok");
            }

            // if File not null
            if (!string.IsNullOrEmpty(StudentVM.File))
            {

                // update student assessment details
                if (_StudentAssessmentDetail.assessmentStatus == StudentAssessmentStatus.New)
                {
                    await StudentVM.UpdateStudentAssessmentDetails();
                }
            }
        }

        /// <summary>
        /// Awaits the viewer's save, which raises DocumentSaveInitiated and runs the handler above.
        /// </summary>
        public async Task SavePdfChanges()
        {
            await pdfViewerControl.SaveDocumentAsync();
        }
    }
}
