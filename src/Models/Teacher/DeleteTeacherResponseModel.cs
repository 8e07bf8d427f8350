/*
 * Reply to deleting a teacher; it carries only a message string.
 */
namespace RallaTec.Models.Teacher
{
    public class DeleteTeacherResponseModel
    {
        public string message { get; set; }
    }
}
