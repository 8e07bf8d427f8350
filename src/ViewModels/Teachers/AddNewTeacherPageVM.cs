/*
 * Form for adding or editing a teacher. The same TeacherModel instance passed in is edited in
 * place. Choosing a class writes its id and name into the teacher. Saving validates the name and
 * email, checks connectivity, then calls the update or add API and pops the page on success. After
 * a successful add, IsUpdate becomes true, so a later save on the same view model takes the update
 * path.
 */
using Acr.UserDialogs;
using RallaTec.Common;
using RallaTec.Models;
using RallaTec.Models.Class;
using RallaTec.Models.Teacher;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Teachers
{
    public class AddNewTeacherPageVM : BaseViewModel
    {
        /// <summary>
        /// The caller's object, edited directly by the form and by SelectedClass.
        /// </summary>
        public TeacherModel Teacher { get; private set; }

        public Command SaveCommand { get; set; }

        public bool IsUpdate { get; private set; }

        private ClassModel _selectedClass;
        public ClassModel SelectedClass
        {
            get
            {
                return _selectedClass;
            }
            set
            {
                if (_selectedClass != value)
                {
                    _selectedClass = value;

                    // Setting the selection to null leaves the teacher's previous class id and
                    // name in place.
                    if (_selectedClass != null)
                    {
                        Teacher.classId = _selectedClass.id;
                        Teacher.className = _selectedClass.name;
                    }

                    OnPropertyChanged(nameof(SelectedClass));
                }
            }
        }

        private ObservableCollection<ClassModel> _classList;
        public ObservableCollection<ClassModel> ClassList
        {
            get
            {
                return _classList;
            }
            set
            {
                if (_classList != value)
                {
                    _classList = value;

                    if(_classList != null)
                    {
                        // Writes the backing field directly, so the teacher's class id and name
                        // are not rewritten; the picker shows the teacher's current class, or
                        // nothing when no class matches.
                        _selectedClass = _classList.Where(x => x.id == Teacher.classId).FirstOrDefault();
                    }

                    
                    // SelectedClass is raised as well because its backing field was changed
                    // without going through its setter.
                    OnPropertyChanged(nameof(ClassList));
                    OnPropertyChanged(nameof(SelectedClass));
                }
            }
        }

        public AddNewTeacherPageVM(INavigation nav, TeacherModel teacher, bool isUpdate) : base(nav)
        {
            // initialize
            Navigation = nav;
            
            Teacher = teacher;
            IsUpdate = isUpdate;

            SaveCommand = new Command(SaveCommandAction);
        }

        /// <summary>
        /// This ensures the values in Form are having proper values.
        /// </summary>
        private bool Validate()
        {
            // Checks run in order: name, then email, then email format. The first failure shows an
            // alert and stops.
            if ((string.IsNullOrEmpty(Teacher.name)))
            {
                UserDialog.Alert("Please enter teacher name.");
                return false;
            }

            if (string.IsNullOrEmpty(Teacher.email))
            {
                UserDialog.Alert("Please enter email address.");
                return false;
            }

            var regex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$");
            var isMatch = regex.Match(Teacher.email);
            if (!isMatch.Success)
            {
                UserDialog.Alert("Please enter a valid email");
                return false;
            }

            return true;
        }


        /// <summary>
        /// send updated list to server
        /// </summary>
        /// <returns></returns>
        private async void SaveCommandAction()
        {
            // Pops the page only when Save reports success. Any failure keeps the form open with
            // its entered values.
            if(await Save())
                await Navigation.PopAsync();
        }

        private async Task<bool> Save()
        {
            try
            {
                if (!Validate())
                {
                    return false;
                }

                // Connectivity is checked after validation, so form errors appear even when
                // offline.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                    return false;
                }

                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Clear);

                if (IsUpdate)
                {

                    await _businessCode.UpdateTeacherApi(Teacher);
                }
                else
                {
                    // A new teacher's username is set to the email before the add call.
                    Teacher.username = Teacher.email;
                    await _businessCode.AddTeacherApi(Teacher);
                    // Set only after the add call succeeds, so a repeated save updates this
                    // teacher instead of adding it again.
                    IsUpdate = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures are tracked, alerted and reported as false. The finally block runs on
                // every return path, including validation failures.
                Crashes.TrackError(ex);

                await UserDialogs.Instance.AlertAsync("Save failed", "Alert", "DISMISS");
                return false;
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
