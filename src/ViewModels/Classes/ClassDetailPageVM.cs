/*
 * Backs one class's detail page. It shows the class title, opens the edit, students and
 * assessments pages, and deletes the class on the server after a confirmation. The three
 * navigation handlers share ClassDetailPageCount, so after any one of them opens a page, none of
 * them opens another until the counter is 0 again. This class never resets the counter, but it is
 * public. DeleteClasses returns to the previous page only after the server delete succeeds.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Services;
using RallaTec.Views.Assesments;
using RallaTec.Views.Classes;
using RallaTec.Views.Students;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Classes
{
    public class ClassDetailPageVM : BaseViewModel
    {
        #region - Variables -
        /// <summary>
        /// Shared tap guard for edit, students and assessments. It is raised before each awaited
        /// push, so a second tap during the push is ignored too.
        /// </summary>
        public int ClassDetailPageCount = 0;
        private ObservableCollection<TeachersModel> _TeachersList;
        private string _TitleClass;
        #endregion

        #region - Property -
        /// <summary>
        /// get or set the class detail. 
        /// </summary>
        public ClassModel ClassDetail { get; private set; }

        /// <summary>
        /// perform edit command
        /// </summary>
        public Command EditCommand { get; set; }

        /// <summary>
        /// to perform delete operation
        /// </summary>
        public Command DeleteCommand { get; set; }

        public Command AssessmentCommand { get; set; }
        public Command StudentCommand { get; set; }

        /// <summary>
        /// the teacher list
        /// </summary>
        public ObservableCollection<TeachersModel> TeachersList
        {
            get
            {
                return _TeachersList;
            }
            set
            {
                if (_TeachersList != value)
                {
                    _TeachersList = value;
                    OnPropertyChanged("TeachersList");
                }
            }
        }

        public string TitleClass
        {
            get { return _TitleClass; }
            set
            {
                if (_TitleClass != value)
                {
                    _TitleClass = value;
                    OnPropertyChanged("TitleClass");
                }
            }
        }
        #endregion

        #region - Constructor -
        public ClassDetailPageVM(INavigation nav, ClassModel classDetail) : base(nav)
        {
            ClassDetail = classDetail;

            EditCommand = new Command(OnEditAsync);
            DeleteCommand = new Command(OnDeleteAsync);
            AssessmentCommand = new Command(OnAssessmentAsync);
            StudentCommand = new Command(OnStudentsAsync);
            // Reads classDetail.name directly, so a null classDetail throws in the constructor.
            TitleClass = "Class " + classDetail.name;
        }
        #endregion

        #region - Method -

        /// <summary>
        /// perform edit
        /// </summary>
        public async void OnEditAsync()
        {
            if (ClassDetailPageCount == 0)
            {
                ClassDetailPageCount += 1;

                // Passes the existing ClassDetail with true, where AllClassesPageVM passes a new
                // model with false.
                await Navigation.PushAsync(new AddNewClasses(ClassDetail, true));
            }
        }

        /// <summary>
        /// perform delete class
        /// </summary>

        public async void OnDeleteAsync()
        {
            // The confirm result is mapped to YES or NO; only NO skips the delete.
            var result = (await UserDialogs.Instance.ConfirmAsync("Are you sure, you want to delete this class ?", null, "YES", "NO")) ? "YES" : "NO";
            if (result != "NO")
            {
                await DeleteClasses();
            }
        }

        public async void OnStudentsAsync()
        {
            if (ClassDetailPageCount == 0)
            {
                ClassDetailPageCount += 1;
                await Navigation.PushAsync(new ClassStudentPage(ClassDetail));
            }
        }

        public async void OnAssessmentAsync()
        {
            if (ClassDetailPageCount == 0)
            {
                ClassDetailPageCount += 1;
                await Navigation.PushAsync(new ClassAssessmentPage(ClassDetail));
            }
        }

        /// <summary>
        /// Delete the classes
        /// </summary>
        public async Task DeleteClasses()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Deleting...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {

                    // This return is inside try, so finally still hides the overlay.
                    if (_businessCode == null) return;
                    // Sends an empty request model with the id; AllClassesPageVM calls the same
                    // API with null instead.
                    await _businessCode.DeleteClassesApi(new DeleteClassesRequestModel { }, ClassDetail.id);
                    // Pops only after the server delete succeeds. A failure shows an alert and
                    // stays on this page.
                    await Navigation.PopAsync();
                    UserDialog.HideLoading();

                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform deleteClassById" } });
                UserDialogs.Instance.Loading().Hide();
                // Any exception, whether from the API or the pop, lands here, and the class may or
                // may not have been deleted on the server.
                await UserDialogs.Instance.AlertAsync("Not able to delete classes", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        #endregion
    }
}
