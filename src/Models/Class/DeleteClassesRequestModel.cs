/*
 * Request type for deleting a class; it declares no members.
 */
namespace RallaTec.Models.Class
{
    public class DeleteClassesRequestModel 
    {
    }
}
