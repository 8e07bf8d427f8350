/*
 * Reply to updating a student's assessment; it carries only a message string.
 */
namespace RallaTec.Models.StudentAssessment
{
    public class UpdateStudentAssessmentResponseModel
    {
        public string message { get; set; }
    }
}
