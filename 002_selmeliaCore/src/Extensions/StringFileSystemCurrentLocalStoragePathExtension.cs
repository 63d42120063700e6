/*
 * Builds file-system paths for locally stored files. GetFileSystemCurrentLocalStoragePathToFile
 * maps an image name to a path in a vehicles/images folder under the documents folder, creating
 * the folder on first use. The other two methods build paths under the PCLStorage local storage
 * root. On iOS, as reported by the IDeviceService resolved from the MvvmCross IoC container, they
 * strip "../Library" from that root.
 */
using System;
using System.IO;
using selmelia.Core.Services;
using MvvmCross;
using PCLStorage;

namespace selmelia.Core.Extensions
{
    public static class StringFileSystemCurrentLocalStoragePathExtension
    {
        public static string GetFileSystemCurrentLocalStoragePathToFile(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return String.Empty;

            // This is 36 characters for a GUID's string form plus 4 for ".png". Longer names keep
            // only their last 40 characters, so "dir/<guid>.png" reduces to "<guid>.png".
            var guidLenght = Guid.Empty.ToString().Length + 4;

            if (fileName.Length > guidLenght)
                fileName = fileName.Substring(fileName.Length - guidLenght, guidLenght);

            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            path = System.IO.Path.Combine(path, "vehicles", "images");

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return System.IO.Path.Combine(path, fileName);
        }

        public static string CreateFileSystemCurrentLocalStoragePath(this string folderName)
        {
            IDeviceService deviceService = Mvx.IoCProvider.Resolve<IDeviceService>();

            // Both branches end with a slash, so callers append a file name directly.
            if (deviceService.Platform == API.Models.Platform.Ios)
                return FileSystem.Current.LocalStorage.Path.Replace("../Library", "") + folderName + "/";

            return FileSystem.Current.LocalStorage.Path + "/" + folderName + "/";
        }

        public static string GetFileSystemCurrentLocalStoragePath()
        {
            IDeviceService deviceService = Mvx.IoCProvider.Resolve<IDeviceService>();

            if (deviceService.Platform == API.Models.Platform.Ios)
                return PCLStorage.FileSystem.Current.LocalStorage.Path.Replace("../Library", "") + "/";

            return PCLStorage.FileSystem.Current.LocalStorage.Path + "/";
        }
    }
}
