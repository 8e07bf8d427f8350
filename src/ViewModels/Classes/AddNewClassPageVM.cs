/*
 * Backs the page that creates or edits a class: the page binds to ClassDetail, fills its teacher
 * picker through GetAllTeachersDetail and saves through SaveCommand. The isUpdate flag passed to
 * the constructor decides whether Save calls the update API or the add API. In update mode the
 * class is also published as Constants.CurrentClass for other code to read. Choosing a non-null
 * teacher writes its id and name straight into ClassDetail, so the model sent on save carries the
 * latest selection. After a successful add the view model switches itself to update mode, so a
 * later save on the same instance edits instead of adding again.
 */
using Acr.UserDialogs;
using RallaTec.Helpers;
using RallaTec.Models.Accounts;
using RallaTec.Models.Class;
using RallaTec.Models.Teacher;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Classes
{
    /// <summary>
    /// This AddNewClassPageVM class will be used to perform some event  AddNewClassPage
    /// </summary>
    public class AddNewClassPageVM : BaseViewModel
    {
        /// <summary>
        /// Constants.CurrentClass is set only in update mode; when adding a new class it keeps
        /// whatever value it already had.
        /// </summary>
        public AddNewClassPageVM(INavigation nav, ClassModel classDetail, bool isUpdate)
           : base(nav)
        {
            ClassDetail = classDetail;
            IsUpdate = isUpdate;
            if (IsUpdate)
            {
                Constants.CurrentClass = ClassDetail;
            }

            // The bool from Save is discarded here; the user learns of failures only through the
            // alerts Save shows itself.
            SaveCommand = new Command(async () => await Save());
        }

        /// <summary>
        /// This SaveCommand is used to execute action on save  button click
        /// </summary>
        public Command SaveCommand { get; set; }

        /// <summary>
        /// Gets or the ClassDetail
        /// </summary>
        public ClassModel ClassDetail { get; private set; }

        /// <summary>
        /// Gets or the IsUpdate
        /// </summary>
        public bool IsUpdate { get; private set; }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private ObservableCollection<TeacherModel> _teacherList;

        /// <summary>
        /// The TeacherList
        /// </summary>
        public ObservableCollection<TeacherModel> TeacherList
        {
            get { return _teacherList; }
            set
            {
                if (_teacherList != value)
                {
                    _teacherList = value;
                    OnPropertyChanged("TeacherList");
                }
            }
        }

        /// <summary>
        /// Backing field for property
        /// </summary>
        private TeacherModel _SelectedTeacher;

        /// <summary>
        /// The SelectedTeacher
        /// </summary>
        public TeacherModel SelectedTeacher
        {
            get { return _SelectedTeacher; }
            set
            {
                if (_SelectedTeacher != value)
                {
                    _SelectedTeacher = value;
                    // Clearing the selection to null leaves the previously copied teacher id and
                    // name on ClassDetail.
                    if (value != null)
                    {
                        ClassDetail.teacherId = value.id;
                        ClassDetail.teacherName = value.name;
                    }
                    OnPropertyChanged("SelectedTeacher");
                }
            }
        }

        /// <summary>
        /// This method is used to validate fields.
        /// </summary> 
        /// <returns>bool</returns>
        private bool Validate()
        {
            // Only the class name is checked, and IsNullOrEmpty lets a whitespace-only name such
            // as "  " pass.
            if (string.IsNullOrEmpty(ClassDetail.name))
            {
                UserDialogs.Instance.Alert("Please enter class name.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get teachers details
        /// </summary>
        /// <returns></returns>
        public async Task GetAllTeachersDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    #region Get Teachers Api
                    // With no _businessCode nothing is fetched, TeacherList keeps its old value
                    // and no alert is shown.
                    if (_businessCode != null)
                    {
                        var data = await _businessCode.GetTeachersApi();
                        TeacherList = new ObservableCollection<TeacherModel>(data.data);

                        // Re-selects the class's existing teacher in update mode; if no loaded
                        // teacher has that id, FirstOrDefault gives null and the setter leaves
                        // ClassDetail's teacher fields untouched.
                        if (!string.IsNullOrWhiteSpace(ClassDetail.teacherId))
                        {
                            SelectedTeacher = TeacherList.Where(x => x.id == ClassDetail.teacherId).FirstOrDefault();
                        }
                    }

                    #endregion
                }
                else
                {
                    // The loading overlay is hidden before the alert so the alert is not shown
                    // underneath it.
                    UserDialogs.Instance.Loading().Hide();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex,new Dictionary<string, string> {
                         { "Where", "perform getTeachers" }
                    });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to get teacher details", "Alert", "DISMISS");
            }
            finally
            {
                // Runs on every path, including success and the no-_businessCode case, so the
                // indicator shown at the start is always hidden.
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// Returns true only when the add or update call completes without throwing; it returns
        /// false on a missing name, when offline, or on any exception.
        /// </summary>
        public async Task<bool> Save()
        {
            try
            {
                if (!Validate())
                {
                    return false;
                }

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return false;
                }

                // The overlay appears only after validation and the connectivity check, so those
                // early returns never show it.
                UserDialogs.Instance.ShowLoading("Saving...",MaskType.Black);
                if (IsUpdate)
                {
                    //update existing calls api
                    await _businessCode.UpdateClassesApi(ClassDetail);
                }
                else
                {
                    //add new call api
                    await _businessCode.AddClassesApi(ClassDetail);
                    // Example: the first Save calls AddClassesApi and sets IsUpdate; a second Save
                    // on the same instance then calls UpdateClassesApi with the same ClassDetail.
                    IsUpdate = true; //change type from save to update
                }
                return true;
            }
            catch (Exception x)
            {
                // The IsUpdate and Id tags let a failed add be told apart from a failed update in
                // the crash report.
                Crashes.TrackError(x,new Dictionary<string, string> {
                         { "IsUpdate", $"{IsUpdate}" },{ "Id", ClassDetail.id }
                    });
                // The exception's own message is shown to the user as-is.
                await UserDialogs.Instance.AlertAsync(x.Message, "ERROR", "DISMISS");
                return false;
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
