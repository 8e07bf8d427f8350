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
    public class AssessmentPageVM : PdfAssessmentVM
    {
        #region - Variables -
        /// <summary>
        /// Stops the details action from opening more than one page; the page resets it each time
        /// it appears.
        /// </summary>
        public int AssessmentPageCount = 0;
        private string _TitleAssess;
        #endregion

        #region - Property -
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

        #endregion

        #region - Constructor -
        public AssessmentPageVM(INavigation nav, StudentAssessment assessmentDetail) : base(nav, assessmentDetail)
        {
            TitleAssess = assessmentDetail.assessmentName;
            DetailsCommand = new Command(OnDetailsAsync);
        }
        #endregion

        #region - Methods -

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
