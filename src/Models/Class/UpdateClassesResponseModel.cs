/*
 * Reply to updating a class; it carries only a message string.
 */
namespace RallaTec.Models.Class
{
    public class UpdateClassesResponseModel
    {
        public string message { get; set; }
    }
}
