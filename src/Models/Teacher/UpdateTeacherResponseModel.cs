/*
 * Reply to updating a teacher; it carries only a message string.
 */
namespace RallaTec.Models.Teacher
{
    public class UpdateTeacherResponseModel
    {
        public string message { get; set; }
    }
}
