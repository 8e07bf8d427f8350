/*
 * Reply to creating a class; it carries only a message string.
 */
namespace RallaTec.Models.Class
{
    public class AddClassesResponseModel
    {
        public string message { get; set; }
    }
}
