/*
 * Declares a student main page's assessment-select command, appearing hook, two awaitable loaders,
 * and replaceable observable lists of assessments and exam questions.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RallaTec.ViewModels.Students
{
    public interface IStudentMainPageVM
    {
        ICommand AssessmentSelectCommand { get; }

        void PageAppearing();

        Task GetAllStudentAssessmentDetail();

        /// <summary>
        /// Needs an assessment id, so questions are requested one assessment at a time.
        /// </summary>
        Task GetAllAssessmentQuestionDetail(string assessmentId);

        ObservableCollection<ExamQuestion> AssessmentQuestions { get; set; }

        ObservableCollection<StudentAssessment> GetAllStudentAssessmentList { get; set; }
    }
}
