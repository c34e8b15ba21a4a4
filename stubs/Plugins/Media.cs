// Stand-in for the Plugin.Media package: camera and gallery. Both hand back the file last given with
// CrossMedia.SetNextPhoto (the phone stand-in's `photo PATH`), once: the next take or pick consumes it.
// None given: null, as when the user cancels. The file is handed back as it is (no resizing).
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice { Rear, Front }

    public enum PhotoSize { Full, Small, Medium }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile : System.IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        /// <summary>Holds nothing open: each GetStream opens the file anew and its caller closes it.</summary>
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();

        /// <summary>The photo the next TakePhotoAsync or PickPhotoAsync hands back (null: they cancel).</summary>
        public static void SetNextPhoto(string path) => Interlocked.Exchange(ref Current.Next, path);
    }

    public class MediaImplementation
    {
        internal string Next;

        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Take());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Take());

        private MediaFile Take()
        {
            var path = Interlocked.Exchange(ref Next, null);
            return path == null ? null : new MediaFile(path);
        }
    }
}
