/*
 * Static factory that builds view models behind interfaces for the login page, the student main
 * page and the student question pages. Each call creates a new instance, and the question lists,
 * index and assessment are passed through unchanged.
 */
using RallaTec.ViewModels.Login;
using RallaTec.ViewModels.StudentAssessmentQuestion;
using RallaTec.ViewModels.Students;
using RallaTec.Views;
using RallaTec.Views.Login;
using RallaTec.Models.AssessmentQuestion;
using System.Collections.Generic;
using Xamarin.Forms;
using RallaTec.Models.StudentAssessment;

namespace RallaTec.ViewModels
{
    public class ViewModelFactory
    {
        private static bool useMockedVM = false;

        public static ILoginPageVM GetLoginPageVM(INavigation nav)
        {
            return new LoginPageVM(nav);
        }

        public static IStudentMainPageVM GetStudentMainPageVM(INavigation nav)
        {
            return new StudentMainPageVM(nav);
        }

        /// <summary>
        /// The index selects which of the questions the new view model presents. The list itself is
        /// forwarded as given.
        /// </summary>
        public static IStudentMatchBoxQuestionPageVM GetStudentMatchBoxQuestionPageVM(INavigation nav, List<ExamQuestion> questions, int index, RallaTec.Models.StudentAssessment.StudentAssessment assessment)
        {
            return new StudentMatchBoxQuestionPageVM(nav, questions, index, assessment);
        }

        public static IStudentTextBoxQuestionVM GetStudentTextBoxQuestionPageVM(INavigation nav, List<ExamQuestion> questions, int index, RallaTec.Models.StudentAssessment.StudentAssessment assessment)
        {
            return new StudentTextBoxQuestionPageVM(nav, questions, index, assessment);
        }

        
    }
}
