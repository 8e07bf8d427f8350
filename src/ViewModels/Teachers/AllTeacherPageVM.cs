/*
 * Teacher list screen. GetAllTeachersDetail loads teachers through the business code and replaces
 * GetTeachersList with them. AddCommand opens the add form with a new teacher whose id is a fresh
 * GUID. DeleteTeacherCommand calls the delete API, then removes the teacher from the local list.
 * TeachersList is a separate collection, and this class never fills it.
 */
using Acr.UserDialogs;
using RallaTec.BusinessCode;
using RallaTec.Models;
using RallaTec.Models.Teacher;
using RallaTec.Services;
using RallaTec.Views.Teachers;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Teachers
{
    public class AllTeacherPageVM : BaseViewModel
    {
        public Command LoginCommand { get; set; }
        public Command AddCommand { get; set; }
        /// <summary>
        /// Guards against pushing the add page twice. OnAddAsync pushes only while the counter is
        /// 0, then increments it. Nothing in this class resets it.
        /// </summary>
        public int AllTeacherPageCount = 0;

        private ObservableCollection<TeachersModel> _TeachersList;
        public Command DeleteTeacherCommand { get; private set; }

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
                    OnPropertyChanged(nameof(TeachersList));
                }
            }
        }

        private ObservableCollection<TeacherModel> _GetTeachersList;
        public ObservableCollection<TeacherModel> GetTeachersList
        {
            get
            {
                return _GetTeachersList;
            }
            set
            {
                if (_GetTeachersList != value)
                {
                    _GetTeachersList = value;
                    OnPropertyChanged(nameof(GetTeachersList));
                }
            }
        }

        /// <summary>
        /// AllTeacherPageVM
        /// </summary>
        public AllTeacherPageVM(INavigation nav) : base(null)
        {
            Navigation = nav;
            
            AddCommand = new Command(OnAddAsync);

            DeleteTeacherCommand = new Command<TeacherModel>(DeleteTeacherAction);
        }

        /// <summary>
        /// page naviagte to add teacher
        /// </summary>
        public async void OnAddAsync()
        {
            if (AllTeacherPageCount == 0)
            {
                AllTeacherPageCount++;
                // A fresh GUID gives the new teacher an id before saving. false makes the form
                // take its add path.
                await Navigation.PushAsync(new AddNewTeacherPage(new TeacherModel() { id = Guid.NewGuid().ToString() }, false));
            }

        }

        public async Task GetAllTeachersDetail()
        {
            try
            {
                // The loading mask is shown before the connectivity check, so the offline branch
                // hides it again before alerting.
                UserDialogs.Instance.ShowLoading();

                if (CrossConnectivity.Current.IsConnected)
                {
                    // When the business code is null, nothing loads and no alert appears. The
                    // finally block still hides the mask.
                    if (_businessCode != null)
                    {
                        GetTeachersResponseModel TeachersDetails = await _businessCode.GetTeachersApi();
                        // Replaces the whole collection, which raises GetTeachersList's change
                        // notification, instead of adding to the existing one.
                        GetTeachersList = new ObservableCollection<TeacherModel>(TeachersDetails.data);
                        UserDialog.HideLoading();
                    }
                    
                }
                else
                {
                    UserDialogs.Instance.Loading().Hide();

                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                // Tags the tracked error with where it happened. The user then sees a generic
                // failure alert.
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Where", "perform getTeachers" },
                    }
                );
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to get teacher details", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }

        /// <summary>
        /// teacher delete CommandAction
        /// </summary>
        /// <param name="teacher"></param>
        private async void DeleteTeacherAction(TeacherModel teacher)
        {
            try
            {
                // Passes a null request model with the teacher's id. No connectivity check or
                // loading mask is used here.
                await _businessCode.DeleteTeacherApi(null, teacher.id);
                // Removed locally only after the API call completes. On failure the error is only
                // tracked, and the list keeps the teacher.
                GetTeachersList.Remove(teacher);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            
        }
    }
}
