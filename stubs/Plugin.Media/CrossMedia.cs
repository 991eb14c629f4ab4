// Stand-in for Plugin.Media.CrossMedia (Android): taking a photo gets the picture the phone's camera takes, saved in
// the app's storage under the options' directory; picking one gets the picture the user chooses in the gallery.
// A null picture on the phone means the user cancelled. Pictures are kept as taken (no resizing or re-encoding).
using System;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        private class MediaImplementation : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>The phone stand-in always has a camera.</summary>
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;
            public bool IsPickPhotoSupported => Phone.PickPhotoSupported;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.Run(() =>
            {
                var taken = Phone.CameraPhotoPath;
                if (taken == null) return null;
                var folder = Path.Combine(Phone.StorageFolder, "Pictures", options?.Directory ?? string.Empty);
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}{Path.GetExtension(taken)}");
                File.Copy(taken, path, true);
                return new MediaFile(path);
            });

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var picked = Phone.GalleryPhotoPath;
                return Task.FromResult(picked == null ? null : new MediaFile(picked));
            }
        }
    }
}
