// Stand-in for Plugin.Connectivity: the device reports a network connection. A test reaches the
// app's "No network" branches with CrossConnectivity.Current.IsConnected = false.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static NetworkConnection Current { get; } = new NetworkConnection();
    }

    public class NetworkConnection
    {
        public bool IsConnected { get; set; } = true;
    }
}
