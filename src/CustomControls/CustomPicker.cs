using Xamarin.Forms;

namespace RallaTec.CustomControls
{
    /// <summary>
    /// A Picker of its own type, so the platform renderers can style it; the pages keep it hidden
    /// and open it with Focus. The page handlers also tell it apart by this type.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
