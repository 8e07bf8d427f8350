/*
 * Pairs a text box's id with the text entered in it.
 */
namespace RallaTec.Models.AssessmentQuestion
{
    public class TextBoxModel 
    {
        public string TextBoxId { get; set; }
        public string text { get; set; }
    }
}
