/*
 * Pairs a question's text with a type label, and supplies a fixed sample of three questions, one
 * for each of three labels.
 */
using System.Collections.Generic;

namespace RallaTec.Models
{
    public class ExamQuestionModel
    {
        public string Questions { get; set; }
        public string QuestionType { get; set; }

        /// <summary>
        /// Returns a new list on every call. The type labels are free strings, not an enum.
        /// </summary>
        public static List<ExamQuestionModel> ExamQuestionList() => new List<ExamQuestionModel>()
        {
            new ExamQuestionModel{ Questions="Q1 What shape is the sun? What shape is the sun? What shape is the sun? What shape is the sun?",QuestionType="Multiple choices"},
            new ExamQuestionModel{ Questions="Q2 Draw lines to match", QuestionType="Match the box"},
            new ExamQuestionModel{ Questions="Q3 A farmer has...", QuestionType="Text box"},
        };
    }
}
