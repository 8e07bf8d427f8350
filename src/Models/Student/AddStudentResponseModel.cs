/*
 * Reply to adding a student; it carries only a message string.
 */
namespace RallaTec.Models.Student
{
    public class AddStudentResponseModel
    {
        public string message { get; set; }
    }
}
