using Xamarin.Forms;

namespace RallaTec.CustomControls
{
    /// <summary>
    /// An Editor of its own type, so the platform renderers can draw it without the native border.
    /// Placeholder and PlaceholderColor, which the pages set, are Editor's own.
    /// </summary>
    public class ExtendedEditorControl : Editor
    {
    }
}
