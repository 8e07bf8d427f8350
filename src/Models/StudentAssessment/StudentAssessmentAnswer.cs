/*
 * One student's answer to one question. The student, assessment and question are keyed by Guids
 * rather than the string ids the list models use. It holds the expected and given answer strings,
 * a mark, a drawing, the submission time and a background image URL.
 */
using System;

namespace RallaTec.Models.StudentAssessment
{
    public class StudentAssessmentAnswer 
    {
        public int Id { get; set; }
        public Guid StudentID { get; set; }
        public Guid AssessmentID { get; set; }
        public Guid QuestionID { get; set; }
        public string QuestionType { get; set; }
        public string Question { get; set; }
        public string AnswerJson { get; set; }
        public string StudentAnswerJson { get; set; }
        public int Mark { get; set; }
        public string StudentDrawing { get; set; }
        public DateTime SubmittedTime { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string BackgroundImageUrl { get; set; }
    }
}
