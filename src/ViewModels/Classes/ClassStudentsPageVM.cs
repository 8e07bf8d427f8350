/*
 * Lists the students in one class, opens the add-student page for it and deletes students.
 * GetStudentDetailByClassId replaces GetStudentByClassIdList with the server's list for
 * ClassDetail.id. DeleteItemAction deletes on the server, then rebuilds the list without the
 * removed row. ClassStudentPageCount guards OnAddStudents; it is public and nothing in this class
 * sets it back to 0.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Helpers;
using RallaTec.Models;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Services;
using RallaTec.Views.Students;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Classes
{
    public class ClassStudentsPageVM : BaseViewModel
    {
        #region - Variables

        public int ClassStudentPageCount = 0;

        private ObservableCollection<GetStudentByClassId> _GetStudentByClassIdList;

        private string _Title;

        #endregion

        #region - Property

        /// <summary>
        /// get or set the class detail
        /// </summary>
        public ClassModel ClassDetail { get; private set; }

        /// <summary>
        /// The add student command
        /// </summary>
        public Command AddCommand { get; set; }
        /// <summary>
        /// The students of the class
        /// </summary>
        public ObservableCollection<GetStudentByClassId> GetStudentByClassIdList
        {
            get { return _GetStudentByClassIdList; }
            set
            {
                if (_GetStudentByClassIdList != value)
                {
                    _GetStudentByClassIdList = value;
                    OnPropertyChanged("GetStudentByClassIdList");
                }
            }
        }

        public ICommand DeleteItemCommand { get; private set; }

        public string Title
        {
            get { return _Title; }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    OnPropertyChanged("Title");
                }
            }
        }
        #endregion

        #region - Constructor
        public ClassStudentsPageVM(INavigation nav, ClassModel classDetail) : base(nav)
        {
            ClassDetail = classDetail;
            // Title is set once from the class name; a null classDetail throws here.
            Title = $"Students in {classDetail.name}";
            AddCommand = new Command(OnAddStudents);
            DeleteItemCommand = new Command<GetStudentByClassId>(DeleteItemAction);

        }
        #endregion

        #region - Methods

        /// <summary>
        /// OnAdd Students
        /// </summary>
        public async void OnAddStudents()
        {
            // Any value other than 0 ignores the tap. The counter is raised before the awaited
            // push, so a second tap during the push is ignored as well.
            if (ClassStudentPageCount == 0)
            {
                ClassStudentPageCount += 1;
                await Navigation.PushAsync(new AddNewStudentPage(null, ClassDetail));
            }
        }

        /// <summary>
        /// Get student details by class id
        /// </summary>
        public async Task GetStudentDetailByClassId()
        {
            try
            {
                // The finally hides this overlay whether the call ends in a load, the offline
                // alert or an error.
                UserDialogs.Instance.ShowLoading("Loading...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    // This return is inside try, so the overlay is still hidden.
                    if (_businessCode == null) return;
                    var data = await _businessCode.GetStudentByClassIdApi(ClassDetail.id);
                    // A new collection on each load raises the property change. A null data list
                    // throws and shows "Not able to get any student".
                    GetStudentByClassIdList = new ObservableCollection<GetStudentByClassId>(data.data);

                    UserDialog.HideLoading();

                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();
                    // When offline, the previous student list stays on screen.
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", "perform GetStudentDetailByClassId" } });
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Not able to get any student", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        private async void DeleteItemAction(GetStudentByClassId model)
        {
            try
            {
                // Deletes on the server first; on failure the alert is shown and the row stays in
                // the list.
                await _businessCode.DeleteStudentApi(null, model.id);
                var list = GetStudentByClassIdList.ToList();
                list.Remove(model);
                // Assigning a rebuilt collection goes through the setter, so the view gets a
                // property change and drops the removed student.
                GetStudentByClassIdList = new ObservableCollection<GetStudentByClassId>(list);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync("Unable to delete student", "Alert", "DISMISS");
            }
        }
        #endregion
    }
}
