/*
 * Declares two object lists for a match-box question and a settable delegate that, when invoked,
 * returns the answer as a MatchBoxModel.
 */
using RallaTec.Models.AssessmentQuestion;
using System;
using System.Collections.ObjectModel;

namespace RallaTec.ViewModels.StudentAssessmentQuestion
{
    public interface IStudentMatchBoxQuestionPageVM
    {
        ObservableCollection<object> ListA { get; set; }
        ObservableCollection<object> ListB { get; set; }
        Func<MatchBoxModel> GetAnswerModel { get; set; }
    }
}
