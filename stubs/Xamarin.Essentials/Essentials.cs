// Stand-in for Xamarin.Essentials: main thread, file system, permissions, vibration and platform hooks; device parts plain.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    // No UI loop here: the action runs at once on the calling thread.
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            action();
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("SELMELIA_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "selmelia");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    // No device asks the user here: every permission is granted.
    public static class Permissions
    {
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class Media : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }
    }

    // No vibrator here.
    public static class Vibration
    {
        public static void Vibrate()
        {
        }
    }

    // The activity hooks have nothing to set up here.
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
