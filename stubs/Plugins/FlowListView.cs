// Stand-in for DLToolkit.Forms.Controls: the app only calls FlowListView.Init() at start and
// uses no FlowListView control in its XAML or code, so Init is all there is, and it has nothing
// to set up.
namespace DLToolkit.Forms.Controls
{
    public static class FlowListView
    {
        public static void Init()
        {
        }
    }
}
