/*
 * Reply to deleting a class; it carries only a message string.
 */
namespace RallaTec.Models.Class
{
    public class DeleteClassesResponseModel
    {
        public string message { get; set; }
    }
}
