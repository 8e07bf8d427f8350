using Xamarin.Forms;

namespace RallaTec.CustomControls
{
    /// <summary>
    /// An Entry of its own type, so the platform renderers can draw it without the native border.
    /// Every property the pages set is Entry's own.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
