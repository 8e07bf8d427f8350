/*
 * Backs a form that either edits an existing student or adds a new one to a class. Seven bindable
 * string properties hold the form values, and GetStudents fills them from StudentDetail when one
 * is set. AddCommand runs OnAddAsync, which validates the fields and then picks a path: update
 * when StudentDetail is non-null, otherwise add, which reads ClassDetail. Both paths check
 * connectivity and turn the date strings into nullable DateTimes before sending a request through
 * _businessCode. After a successful update the root page is replaced; after a successful add the
 * page is popped.
 */
using System;
using Xamarin.Forms;
using RallaTec.Models.Class;
using RallaTec.Models.Student;
using RallaTec.Views.Classes;
using Acr.UserDialogs;
using Plugin.Connectivity;

using Microsoft.AppCenter.Crashes;

using System.Collections.Generic;


namespace RallaTec.ViewModels.Students
{
    public class AddNewStudentPageVM : BaseViewModel
    {
        /// <summary>
        /// When non-null, the form edits this student and OnAddAsync takes the update path. Its id,
        /// classId and account fields go into the update request unchanged.
        /// </summary>
        public GetStudentByClassId StudentDetail;
        /// <summary>
        /// Read only on the add path, for class id, class name and createdBy (the class's
        /// teacherId), so it must be set before a new student is saved.
        /// </summary>
        public ClassModel ClassDetail;
        string _StudentName;

        /// <summary>
        /// This placeholder stays until a date is picked. DateTime.TryParse cannot parse it, so an
        /// untouched value is sent as a null dob.
        /// </summary>
        string _DOB = "Select Date Of Birth";
        /// <summary>
        /// Defaults to today's short date in the current culture, and the save methods read it back
        /// with that same culture.
        /// </summary>
        string _JoinDate = DateTime.Now.ToShortDateString();

        string _Email;
        string _Address;

        string _ClassName;
        string _Note;

        /// <summary>
        /// Null goes to the base constructor, and Navigation is assigned afterwards; the add path
        /// pops through this navigation.
        /// </summary>
        public AddNewStudentPageVM(INavigation nav) : base(null)
        {

            Navigation = nav;
            AddCommand = new Command(OnAddAsync);
        }

        public Xamarin.Forms.Command AddCommand { get; set; }
        /// <summary>
        /// Each setter in this group raises OnPropertyChanged only when the value differs, so
        /// assigning the same value leaves bindings alone.
        /// </summary>
        public string StudentName
        {
            set
            {
                if (_StudentName != value)
                {
                    _StudentName = value;
                    OnPropertyChanged(nameof(StudentName));
                }
            }
            get
            {
                return _StudentName;
            }
        }
        public string DOB
        {
            set
            {
                if (_DOB != value)
                {
                    _DOB = value;
                    OnPropertyChanged(nameof(DOB));
                }
            }
            get { return _DOB; }
        }
        public string JoinDate
        {
            set
            {
                if (_JoinDate != value)
                {
                    _JoinDate = value;
                    OnPropertyChanged(nameof(JoinDate));
                }
            }
            get { return _JoinDate; }
        }
        public string Email
        {
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
            get
            {
                return _Email;
            }
        }
        public string Address
        {
            set
            {
                if (_Address != value)
                {
                    _Address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
            get
            {
                return _Address;
            }
        }
        public string ClassName
        {
            set
            {
                if (_ClassName != value)
                {
                    _ClassName = value;
                    OnPropertyChanged(nameof(ClassName));
                }
            }
            get
            {
                return _ClassName;
            }
        }
        public string Note
        {
            set
            {
                if (_Note != value)
                {
                    _Note = value;
                    OnPropertyChanged(nameof(Note));
                }
            }
            get
            {
                return _Note;
            }
        }

        /// <summary>
        /// Copies StudentDetail into the properties through their setters so that bound controls
        /// refresh. With no student set, it does nothing and the defaults above remain. The dates
        /// come from the model's string forms.
        /// </summary>
        public void GetStudents()
        {
            if (StudentDetail != null)
            {
                StudentName = StudentDetail.name;
                Note = StudentDetail.note;
                JoinDate = StudentDetail.JoinDateInString;
                DOB = StudentDetail.DobInString;
                Email = StudentDetail.email;
                Address = StudentDetail.address;
                ClassName = StudentDetail.className;
            }
        }

        /// <summary>
        /// It is async void so it can serve as the Command's action. Nothing can await it, so the
        /// catch below is the only place its exceptions get reported.
        /// </summary>
        public async void OnAddAsync()
        {
            // Validate shows its own alert, so a failure just stops here before any network work.
            if (!Validate())
            {
                return;
            }
            try
            {
                if (StudentDetail != null)
                {
                    await UpdateStudentDetails();
                }
                else
                {
                    await AddNewStudentDetails();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Checks the name, then the class name, then the email, and returns false at the first
        /// empty one, so only one alert shows at a time. For example, name "Ann" with an empty
        /// ClassName gives "Please enter class name.". DOB, address and note are optional. On the
        /// add path the class name that is sent comes from ClassDetail, not from this field.
        /// </summary>
        private bool Validate()
        {

            if (string.IsNullOrEmpty(StudentName))
            {
                UserDialogs.Instance.Alert("Please enter student name.");
                return false;
            }

            if (string.IsNullOrEmpty(ClassName))
            {
                UserDialogs.Instance.Alert("Please enter class name.");
                return false;
            }

            if (string.IsNullOrEmpty(Email))
            {
                UserDialogs.Instance.Alert("Please enter email.");
                return false;
            }
            return true;
        }

        public async System.Threading.Tasks.Task UpdateStudentDetails()
        {
            try
            {
                // The loader appears before the connectivity check, so the offline branch and the
                // catch each hide it before they show an alert.
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                if (CrossConnectivity.Current.IsConnected)
                {


                    // With no _businessCode, no request is sent and no message appears; only the
                    // finally hides the loader.
                    if (_businessCode != null)
                    {

                        DateTime? dateOfBirth = null;

                        // TryParse uses the current culture. Under en-US, "3/14/2010" becomes 14
                        // March 2010, while the placeholder text fails and leaves dateOfBirth
                        // null.
                        if (DateTime.TryParse(DOB, out DateTime tempDateOfBirth))
                        {
                            dateOfBirth = tempDateOfBirth;
                        }


                        DateTime? dateOfJoin = null;

                        if (DateTime.TryParse(JoinDate, out DateTime tempDateOfJoin))
                        {
                            dateOfJoin = tempDateOfJoin;
                        }



                        // Edited form values are merged with fields copied as they are from
                        // StudentDetail: id, classId, detail, isActive, password, profilePic,
                        // username, userRole and updatedBy. updatedDate is the local time at the
                        // moment of sending.
                        var updateReq = new UpdateStudentRequestModel()
                        {
                            id = this.StudentDetail.id,
                            name = this.StudentName,
                            dob = dateOfBirth,
                            email = this.Email,
                            address = this.Address,
                            classId = this.StudentDetail.classId,
                            className = this.ClassName,
                            joinDate = dateOfJoin,
                            note = this.Note,
                            detail = StudentDetail.detail,
                            isActive = StudentDetail.isActive,
                            password = StudentDetail.password,
                            profilePic = StudentDetail.profilePic,
                            username = StudentDetail.username,
                            userRole = StudentDetail.userRole,
                            updatedBy = StudentDetail.updatedBy,
                            updatedDate = DateTime.Now

                        };

                        await _businessCode.UpdateStudentApi(updateReq);


                        // This rebuilds the root as a new master-detail page, with the menu and
                        // the class list. Setting it as MainPage drops the current navigation
                        // stack instead of popping back.
                        App.masterDetailPage = new MasterDetailPage
                        {
                            Master = new Views.Menu.MenuPage(),
                            Detail = new NavigationPage(new AllClassesPage())
                        };

                        Application.Current.MainPage = App.masterDetailPage;

                        UserDialog.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                // The "Where" property tags the report so that update failures can be told apart
                // from add failures in crash tracking.
                var crashProperties = new Dictionary<string, string>
                        {
                            { "Where", "perform updateStudent" },
                        };
                Crashes.TrackError(ex, crashProperties);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("unable to update student details", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
        public async System.Threading.Tasks.Task AddNewStudentDetails()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);

                if (CrossConnectivity.Current.IsConnected)
                {


                    if (_businessCode != null)
                    {

                        DateTime? dateOfBirth = null;

                        if (DateTime.TryParse(DOB, out DateTime tempDateOfBirth))
                        {
                            dateOfBirth = tempDateOfBirth;
                        }


                        DateTime? dateOfJoin = null;

                        if (DateTime.TryParse(JoinDate, out DateTime tempDateOfJoin))
                        {
                            dateOfJoin = tempDateOfJoin;
                        }


                        // New students start inactive, with an empty detail and profilePic, the
                        // "student" role and their email as username. Class id, class name and
                        // createdBy come from ClassDetail.
                        var addRequest = new AddStudentRequestModel()
                        {
                            name = this.StudentName,
                            dob = dateOfBirth,
                            email = this.Email,
                            address = this.Address,
                            classId = this.ClassDetail.id,
                            className = this.ClassDetail.name,
                            joinDate = dateOfJoin,
                            note = this.Note,
                            detail = "",
                            isActive = false,
                            profilePic = "",
                            userRole = "student",
                            username = this.Email,
                            createdBy = this.ClassDetail.teacherId,
                            // Each account gets its own unguessable password; students sign
                            // in with their name and class code.
                            password = Guid.NewGuid().ToString("N")
                        };

                        await _businessCode.AddStudentApi(addRequest);

                        // Runs only after AddStudentApi completes, and returns to the page that
                        // opened this form.
                        await Navigation.PopAsync();
                        UserDialog.HideLoading();
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("No Network Connection found, Please try again!", "Alert", "Okay");
                }
            }
            catch (Exception ex)
            {
                // This is tagged differently from the update path so that reports show which save
                // failed.
                var crashProperties = new Dictionary<string, string>
                        {
                            { "Where", "perform addStudent" },
                        };
                Crashes.TrackError(ex, crashProperties);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("Not able to add new student", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }

        }
    }
}
