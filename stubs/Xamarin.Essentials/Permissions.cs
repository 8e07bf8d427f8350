// Stand-in for Xamarin.Essentials.Permissions (and PermissionStatus): only the camera and photo
// permissions the app checks and requests, and every one is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public class Camera
        {
        }

        public class Photos
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }
    }
}
