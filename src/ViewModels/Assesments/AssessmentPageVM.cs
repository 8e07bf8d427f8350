using Acr.UserDialogs;
using RallaTec.Models.StudentAssessment;
using RallaTec.Views.Assesments;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Assesments
{
    /// <summary>
    /// View model for the teacher's view of a student's PDF assessment: loads the student's file
    /// and, after saving the teacher's changes, opens the score page with it.
    /// </summary>
    public class AssessmentPageVM : BaseViewModel
    {
        #region - Variables -
        /// <summary>
        /// Stops the details action from opening more than one page; the page resets it each time
        /// it appears.
        /// </summary>
        public int AssessmentPageCount = 0;
        private string _TitleAssess;
        private Stream _PdfDocumentStream;
        private string _File;
        #endregion

        #region - Property -
        public StudentAssessment AssessmentDetail { get; private set; }

        public ICommand DetailsCommand { get; private set; }

        /// <summary>
        /// Set by the page: saves the viewer's document, which fills File through the page's
        /// save handler.
        /// </summary>
        public Func<Task> SavePdfChanges { get; set; }

        public string TitleAssess
        {
            get { return _TitleAssess; }
            set
            {
                if (_TitleAssess != value)
                {
                    _TitleAssess = value;
                    OnPropertyChanged("TitleAssess");
                }
            }
        }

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
        /// The saved document in base64, set by the page when the viewer saves.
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
        #endregion

        #region - Constructor -
        public AssessmentPageVM(INavigation nav, StudentAssessment assessmentDetail) : base(nav)
        {
            AssessmentDetail = assessmentDetail;
            TitleAssess = assessmentDetail.assessmentName;
            DetailsCommand = new Command(OnDetailsAsync);
        }
        #endregion

        #region - Methods -

        /// <summary>
        /// Fetches the student's file of this assessment. PdfDocumentStream is left as it was when
        /// offline or on failure.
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

        /// <summary>
        /// Saves the marked-up document first, so the score page sends the teacher's version.
        /// </summary>
        private async void OnDetailsAsync()
        {
            try
            {
                if (AssessmentPageCount == 0)
                {
                    AssessmentPageCount += 1;
                    if (SavePdfChanges != null)
                    {
                        await SavePdfChanges();
                    }
                    await Navigation.PushAsync(new StudentAssessmentDetailPage(AssessmentDetail, File));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion
    }
}
