/*
 * Backs a page that shows one student's details and assessments, from which the student can be
 * edited or deleted and an assessment opened. The caller assigns StudentDetail and ClassDetail,
 * then calls GetStudent to copy the record into bindable strings and GetAllStudentAssessmentDetail
 * to load the list; both read StudentDetail. Opening a self-created assessment fetches the
 * student's answers and shows them from the first one, while other assessment types open their own
 * page. When a TeacherMarkingViewModelBase sends its exit message, this view model pops the top
 * page of its navigation stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using RallaTec.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RallaTec.Helpers;
using RallaTec.Models.Student;
using Acr.UserDialogs;
using Plugin.Connectivity;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Media;
using Xamarin.Essentials;
using RallaTec.Views.Students;
using RallaTec.Models.Class;
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels.TeacherMarking;
using RallaTec.Views.TeacherMarking;
using RallaTec.Common;
using RallaTec.Views.Assesments;
using Microsoft.AppCenter.Crashes;

namespace RallaTec.ViewModels.Students
{
    public class StudentDetailPageVM : BaseViewModel
    {
        /// <summary>
        /// Zero until the first edit; OnEditAsync raises it to 1 before pushing the edit page.
        /// </summary>
        public int StudentDetailPageCount;
        public Command EditCommand { get; set; }
        public Command DeleteCommand { get; set; }
        public ICommand OpenAssessment { get; set; }

        private ObservableCollection<StudentAssessment> _GetAllStudentAssessmentList;
        /// <summary>
        /// Replaced as a whole after each load; the setter raises change only for a different
        /// collection instance.
        /// </summary>
        public ObservableCollection<StudentAssessment> GetAllStudentAssessmentList
        {
            get => _GetAllStudentAssessmentList;
            set
            {
                if (_GetAllStudentAssessmentList == value) return;
                _GetAllStudentAssessmentList = value;
                OnPropertyChanged(nameof(GetAllStudentAssessmentList));
            }
        }

        /// <summary>
        /// Like the other text properties below, this notifies bindings only when the new value
        /// differs, so re-running GetStudent with the same record raises nothing.
        /// </summary>
        private string _StudentName;
        public string StudentName
        {
            get { return _StudentName; }
            set
            {
                if (_StudentName != value)
                {
                    _StudentName = value;
                    OnPropertyChanged("StudentName");
                }
            }
        }

        /// <summary>
        /// Shown as a prompt until GetStudent copies the record's date string in; JoinDate works
        /// the same way.
        /// </summary>
        private string _DOB = "Select Date Of Birth";
        public string DOB
        {
            get { return _DOB; }
            set
            {
                if (_DOB != value)
                {
                    _DOB = value;
                    this.OnPropertyChanged("DOB");
                }
            }
        }

        private string _JoinDate = "Select Join Date";
        public string JoinDate
        {
            get { return _JoinDate; }
            set
            {
                if (_JoinDate != value)
                {
                    _JoinDate = value;
                    this.OnPropertyChanged("JoinDate");
                }
            }
        }

        private string _Email;
        public string Email
        {
            get { return _Email; }
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                    this.OnPropertyChanged("Email");
                }
            }
        }

        private string _Address;
        public string Address
        {
            get { return _Address; }
            set
            {
                if (_Address != value)
                {
                    _Address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }

        private string _ClassName;
        public string ClassName
        {
            get { return _ClassName; }
            set
            {
                if (_ClassName != value)
                {
                    _ClassName = value;
                    this.OnPropertyChanged("ClassName");
                }
            }
        }

        private string _Note;
        public string Note
        {
            get { return _Note; }
            set
            {
                if (_Note != value)
                {
                    _Note = value;
                    this.OnPropertyChanged("Note");
                }
            }
        }

        private string _TotalScores;
        public string TotalScores
        {
            get { return _TotalScores; }
            set
            {
                if (_TotalScores != value)
                {
                    _TotalScores = value;
                    this.OnPropertyChanged("TotalScores");
                }
            }
        }

        private string _Active;
        public string Active
        {
            get { return _Active; }
            set
            {
                if (_Active != value)
                {
                    _Active = value;
                    this.OnPropertyChanged("Active");
                }
            }
        }

        /// <summary>
        /// Assigned directly by whoever opens the page, before GetStudent, editing, deleting or
        /// loading assessments, since those methods read it. GetAllStudentAssessmentDetail
        /// dereferences its id, so a null here ends in that method's error alert.
        /// </summary>
        public GetStudentByClassId StudentDetail;
        public ClassModel ClassDetail;

        private ObservableCollection<ClassAssessmentModel> _AssessmentList;
        public ObservableCollection<ClassAssessmentModel> AssessmentList
        {
            get { return _AssessmentList; }
            set
            {
                if (_AssessmentList != value)
                {
                    _AssessmentList = value;
                    this.OnPropertyChanged("AssessmentList");
                }
            }
        }

        /// <summary>
        /// Passes null to the base and assigns Navigation itself afterwards.
        /// </summary>
        public StudentDetailPageVM(INavigation nav) : base(null)
        {
            Navigation = nav;

            this.EditCommand = new Command(this.OnEditAsync);
            this.DeleteCommand = new Command(this.OnDeleteAsync);
            this.OpenAssessment = new Command<StudentAssessment>(OnOpenAssessment);

            // The subscription is keyed to this instance, and OnMarkingComplete runs for each exit
            // message from any marking view model.
            MessagingCenter.Subscribe<TeacherMarkingViewModelBase>(this, TeacherMarkingViewModelBase.ExitMarkingMessage, OnMarkingComplete);
        }

        public void GetStudent()
        {
            // With no record, nothing is copied and the date properties keep their prompts.
            if (StudentDetail != null)
            {
                StudentName = StudentDetail.name;
                Note = StudentDetail.note;
                JoinDate = StudentDetail.JoinDateInString;
                DOB = StudentDetail.DobInString;
                Email = StudentDetail.email;
                Address = StudentDetail.address;
                ClassName = StudentDetail.className;
                TotalScores = "91.00";
                // The flag is shown as the text "Yes" or "No".
                if (StudentDetail.isActive)
                {
                    Active = "Yes";
                }
                else
                {
                    Active = "No";
                }
                AssessmentList = new ObservableCollection<ClassAssessmentModel>(ClassAssessmentModel.ClassData());
            }
        }

        public async void OnEditAsync()
        {
            // Only a call that finds the counter at 0 pushes the edit page. The counter is raised
            // before the await, so a second tap while the push is running does nothing.
            if (StudentDetailPageCount == 0)
            {
                StudentDetailPageCount = StudentDetailPageCount + 1;
                await Navigation.PushAsync(new AddNewStudentPage(StudentDetail, ClassDetail));
            }
        }

        public async void OnDeleteAsync()
        {
            // ConfirmAsync's bool becomes "YES" or "NO", with no title shown; only a confirmation
            // goes on to delete.
            string action = await UserDialogs.Instance.ConfirmAsync("Are you sure, you want to delete this student ?", null, "YES", "NO") ? "YES" : "NO";
            if (action != "NO")
            {
                await DeleteStudent();
            }
        }

        private void OnMarkingComplete(object sender) =>Navigation.PopAsync();

        private async void OnOpenAssessment(StudentAssessment studentAssessment)
		{
            try
            {
                if (studentAssessment == null) return;
                if (studentAssessment.examType == AssessmentType.SelfCreated)
                {
                    // Fetches what this student answered. The first answer's question type decides
                    // which page opens, and that page gets the whole answer list starting at index
                    // 0.
                    var answerFromApi = await _businessCode.GetStudentAnswers(studentAssessment.studentId, studentAssessment.assesmentId);
                    var studentAnswer = answerFromApi.FirstOrDefault();

                    ContentPage contentPage = default;
                    // An empty answer list gives null here, so no type matches and the alert below
                    // says the student has not answered.
                    if (studentAnswer?.QuestionType == QuestionType.MatchTheBoxes) contentPage = new MatchBoxQuestion(answerFromApi, 0, studentAssessment);
                    else if (studentAnswer?.QuestionType == QuestionType.MultipleChoices) contentPage = new MultipleChoicesQuestion(answerFromApi, 0, studentAssessment);
                    else if (studentAnswer?.QuestionType == QuestionType.TextBoxes) contentPage = new TextBoxQuestion(answerFromApi, 0, studentAssessment);

                    if (contentPage != null)
                    {
                        // The page is pushed inside a new NavigationPage with its bar hidden,
                        // which gives it its own navigation stack.
                        var page = new NavigationPage(contentPage);
                        NavigationPage.SetHasNavigationBar(page, false);

                        await Navigation.PushAsync(page);
                    }
                    else await UserDialogs.Instance.AlertAsync("The student has not answered this assessment yet.", "Alert", "Ok");
                }
                else
                {
                    await Navigation.PushAsync(new AssessmentPage(studentAssessment));
                }

            }
            catch (Exception e)
            {
                // Errors are only tracked; the user sees no message.
                Crashes.TrackError(e);
            }

        }

        private async Task DeleteStudent()
        {
            try
            {
                // Shown before the connection check, so the offline branch and the finally block
                // hide it again.
                UserDialogs.Instance.ShowLoading("Saving...", MaskType.Black);
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        // Sends an empty request model along with the student's id; on success,
                        // the detail page is popped.
                        await this._businessCode.DeleteStudentApi(new DeleteClassesRequestModel(), StudentDetail.id);
                        await this.Navigation.PopAsync();
                        UserDialog.HideLoading();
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
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Where", "perform deleteStudent" },
                });

                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to delete student", "Alert", "DISMISS");
            }
            finally
            {
                // Runs on every path, so the loading dialog comes down whatever the outcome.
                UserDialog.HideLoading();
            }
        }

        public async Task GetAllStudentAssessmentDetail()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_businessCode != null)
                    {
                        // Loads by the id of the assigned StudentDetail, and the returned data
                        // becomes a new collection.
                        var result = await this._businessCode.GetAllStudentAssessmentApi(StudentDetail.id);
                        GetAllStudentAssessmentList = new ObservableCollection<StudentAssessment>(result.data);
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
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Where", "perform getAllStudentAssessment" },
                });

                UserDialogs.Instance.Loading().Hide();
                await UserDialogs.Instance.AlertAsync("Unable to get all student assessment", "Alert", "DISMISS");
            }
            finally
            {
                UserDialog.HideLoading();
            }
        }
    }
}
