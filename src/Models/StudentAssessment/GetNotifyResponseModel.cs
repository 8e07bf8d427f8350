/*
 * Reply type for a notify request; it declares no members.
 */
namespace RallaTec.Models.StudentAssessment
{
    public class GetNotifyResponseModel
    {

    }
}
