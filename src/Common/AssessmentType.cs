/*
 * String labels for the two assessment kinds: self-created or PDF.
 */
namespace RallaTec.Common
{
    public class AssessmentType
    {
        public static readonly string SelfCreated = "Self Created";
        public static readonly string Pdf = "Pdf";
    }
}
