/*
 * Names three assessment states, valued 1 to 3, so 0 matches none.
 */
namespace RallaTec.Common
{
    public enum AssessmentStatus
    {
        New =1 ,
        Pending =2,
        Completed=3
    }
}
