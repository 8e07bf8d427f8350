/*
 * Detail screen for one teacher. The Active flag is shown as "Yes" or "No". Edit and
 * resend-activation both push the teacher's add form in update mode, under one shared counter.
 * Delete asks for confirmation, calls the delete API with the teacher's id, then pops back,
 * reporting failures with an alert.
 */
using Acr.UserDialogs;
using RallaTec.BusinessCode;
using RallaTec.Models;
using RallaTec.Models.Class;
using RallaTec.Models.Teacher;
using RallaTec.Views.Teachers;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Teachers
{
    public class TeacherDetailPageVM : BaseViewModel
    {
        public TeacherModel Teacher { get; private set; }

        public Command EditCommand { get; set; }

        public Command DeleteCommand { get; set; }

        public Command ResendActivationEmailCommand { get; set; }

        /// <summary>
        /// Counter shared by OnEditAsync and OnResendActivationEmailAsync. Once either pushes the
        /// form, neither pushes again, because nothing in this class resets the counter.
        /// </summary>
        public int TeacherDetailPageCount = 0;

        /// <summary>
        /// Backing field for TitleClass, which nothing in this class sets.
        /// </summary>
        private string _TitleClass;
    
        private string _Active;


        public TeacherDetailPageVM(INavigation nav, TeacherModel teacher) : base(nav)
        {
            Teacher = teacher;

            // Computed once, at construction. Later changes to isActive are not reflected unless
            // Active is set again.
            Active = teacher.isActive ? "Yes" : "No";

            // initialize command
            EditCommand = new Command(OnEditAsync);
            DeleteCommand = new Command(OnDeleteAsync);
            ResendActivationEmailCommand = new Command(OnResendActivationEmailAsync);
            
          
        }

        public string TitleClass
        {
            get
            {
                return _TitleClass;
            }
            set
            {
                if( _TitleClass != value)
                {
                    _TitleClass = value;
                    OnPropertyChanged(nameof(TitleClass));
                }
                
            }
        }

     
        public string Active
        {
            get
            {
                return _Active;
            }
            set
            {
                if(_Active != value)
                {
                    _Active = value;
                    OnPropertyChanged(nameof(Active));
                }
               
            }
        }
     
        public async void OnEditAsync()
        {
            if (TeacherDetailPageCount == 0)
            {
                TeacherDetailPageCount++;


                // true makes the form's save call the update API for this same teacher object.
                await Navigation.PushAsync(new AddNewTeacherPage(Teacher, true));
            }
              
        }

        /// <summary>
        /// Opens the same update form as OnEditAsync, guarded by the same counter.
        /// </summary>
        private async void OnResendActivationEmailAsync(object obj)
        {
            if (TeacherDetailPageCount == 0)
            {
                TeacherDetailPageCount++;

                await Navigation.PushAsync(new AddNewTeacherPage(Teacher, true));
            }

        }

        /// <summary>
        /// ask user before deleting
        /// </summary>
        public async void OnDeleteAsync()
        {
            // The dialog's bool is mapped to "YES" or "NO". Deletion proceeds only when the user
            // confirms.
            string response = await UserDialogs.Instance.ConfirmAsync("Are you sure, you want to delete this teacher ?", null, "YES", "NO") ? "YES" : "NO";

            if (response != "NO")
            {
                await DeleteTeacher();
            }
        }

        /// <summary>
        /// teacher delete    
        /// </summary>
        /// <returns>The teacher.</returns>
        public async Task DeleteTeacher()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Deleting...", MaskType.Clear);

                if (CrossConnectivity.Current.IsConnected)
                {
                    if(_businessCode != null)
                    {
                        // Sends an empty request model along with the teacher's id. The page pops
                        // only after the API call succeeds.
                        await _businessCode.DeleteTeacherApi(new DeleteClassesRequestModel(), Teacher.id);

                        await Navigation.PopAsync();

                        UserDialog.HideLoading();
                    }
                    
                }
                else
                {
                    // Offline: the mask is hidden before the alert, and the page stays open.
                    UserDialogs.Instance.Loading().Hide();

                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                // Any failure from the API call or from popping lands here and shows a generic
                // failure alert.
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Where", "perform deleteTeacher" },
                    }
                ); 
                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to delete teacher", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
