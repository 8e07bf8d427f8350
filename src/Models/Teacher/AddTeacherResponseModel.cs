/*
 * Reply to adding a teacher; it carries only a message string.
 */
namespace RallaTec.Models.Teacher
{
    public class AddTeacherResponseModel
    {
        public string message { get; set; }
    }
}
