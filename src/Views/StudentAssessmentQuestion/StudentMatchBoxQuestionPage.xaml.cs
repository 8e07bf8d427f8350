/*
 * Shows a match-the-boxes question for a student assessment and lets its view model read the
 * student's answer. The constructor builds the view model from the navigation, question list,
 * index and assessment, then gives it a callback that turns the view's current connections into a
 * MatchBoxModel when called.
 */
using RallaTec.Models.AssessmentQuestion;
using RallaTec.Models.StudentAssessment;
using RallaTec.ViewModels;
using RallaTec.ViewModels.StudentAssessmentQuestion;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RallaTec.Views.StudentAssessmentQuestion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentMatchBoxQuestionPage : ContentPageBase
    {
        private IStudentMatchBoxQuestionPageVM _studentMatchBoxQuestionPageVM;

        public StudentMatchBoxQuestionPage(List<ExamQuestion> questions, int index, StudentAssessment assessment)
        {
            InitializeComponent();
            PageContent = MyContent;

            BindingContext = _studentMatchBoxQuestionPageVM = ViewModelFactory.GetStudentMatchBoxQuestionPageVM(Navigation, questions, index, assessment);
            // The view model holds only this delegate, so it reads the answer on demand without
            // referencing the view.
            _studentMatchBoxQuestionPageVM.GetAnswerModel = new Func<MatchBoxModel>(GetConnections);
        }

        private MatchBoxModel GetConnections()
        {
            var model = new MatchBoxModel();
            // Each connection's key and value become one MatchBox; the "as" casts give null for
            // any end that is not a MatchBoxPart.
            foreach (var connection in matchTheBoxesView.Connections)
            {
                var box = new MatchBox()
                {
                    PartA = connection.Key as MatchBoxPart,
                    PartB = connection.Value as MatchBoxPart,
                };

                model.Answers.Add(box);
            }

            return model;
        }
    }
}
