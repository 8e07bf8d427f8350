/*
 * Reply to updating a student; it carries only a message string.
 */
namespace RallaTec.Models.Student
{
    public class UpdateStudentResponseModel
    {
        public string message { get; set; }
    }
}
