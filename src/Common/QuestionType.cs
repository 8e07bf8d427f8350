/*
 * String labels for the three question kinds: text boxes, match-the-box, multiple choice.
 */
namespace RallaTec.Common
{
    public class QuestionType
    {
        public static readonly string TextBoxes = "Textbox";
        public static readonly string MatchTheBoxes = "Match the box";
        public static readonly string MultipleChoices = "Multiple choice";
    }
}
