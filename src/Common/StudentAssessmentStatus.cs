/*
 * Names three student-assessment states valued 1 to 3; 0 matches none.
 */
namespace RallaTec.Common
{
    public enum StudentAssessmentStatus
    {
        New =1 ,
        Submitted=2,
        Marked =3
    }
}
