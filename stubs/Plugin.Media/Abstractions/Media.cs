// Stand-in for Plugin.Media.Abstractions (IMedia, MediaFile, the media options and their enums).
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Only Large is defined here; Plugin.Media also has Small, Medium, Full, Custom and
    /// MaxWidthHeight.
    /// </summary>
    public enum PhotoSize
    {
        Large
    }

    /// <summary>
    /// Plugin.Media also has Front; here only Rear is defined.
    /// </summary>
    public enum CameraDevice
    {
        Rear
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    /// <summary>A photo file; its bytes are returned as stored (the phone stand-in's pictures carry no rotation).</summary>
    public class MediaFile
    {
        private readonly string _path;

        public MediaFile(string path) => _path = path;

        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(_path);
    }
}
