using Acr.UserDialogs;
using RallaTec.Models.StudentAssessment;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels
{
    /// <summary>
    /// Shared part of the student's and the teacher's view models of a PDF student assessment: the
    /// row, the document the viewer shows and the saved document.
    /// </summary>
    public class PdfAssessmentVM : BaseViewModel
    {
        private Stream _PdfDocumentStream;
        private string _File;

        public PdfAssessmentVM(INavigation nav, StudentAssessment assessmentDetail) : base(nav)
        {
            AssessmentDetail = assessmentDetail;
        }

        public StudentAssessment AssessmentDetail { get; private set; }

        /// <summary>
        /// The document the viewer shows; replaced on every load.
        /// </summary>
        public Stream PdfDocumentStream
        {
            get { return _PdfDocumentStream; }
            set
            {
                if (_PdfDocumentStream != value)
                {
                    _PdfDocumentStream = value;
                    OnPropertyChanged("PdfDocumentStream");
                }
            }
        }

        /// <summary>
        /// The saved document in base64, set by the page when the viewer saves; empty until then.
        /// </summary>
        public string File
        {
            get { return _File; }
            set
            {
                if (_File != value)
                {
                    _File = value;
                    OnPropertyChanged("File");
                }
            }
        }

        /// <summary>
        /// Fetches the file of this student assessment: the student's own once submitted, else the
        /// assessment's. PdfDocumentStream is left as it was when offline or on failure.
        /// </summary>
        public async Task GetAssessmentDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        var bytes = await _businessCode.GetStudentAssessmentFile(AssessmentDetail.id);
                        PdfDocumentStream = new MemoryStream(bytes);
                    }
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform getStudentAssessmentFile" } });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to load assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
