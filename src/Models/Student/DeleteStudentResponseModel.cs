/*
 * Reply to deleting a student; it carries only a message string.
 */
namespace RallaTec.Models.Student
{
    public class DeleteStudentResponseModel
    {
        public string message { get; set; }
    }
}
