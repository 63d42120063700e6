// Stand-in for Xam.Plugin.Media: there is no camera or gallery here, so taking or picking a photo ends as if the user cancelled (null).
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The file is opened as it is, with no rotation. The plugin's own method turns the image
        /// upright from its orientation data.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            return File.OpenRead(Path);
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new NoCameraMedia();
    }

    internal class NoCameraMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult<MediaFile>(null);
    }
}
