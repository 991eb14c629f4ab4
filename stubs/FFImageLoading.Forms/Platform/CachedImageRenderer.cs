// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (Android): its start-up call.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        /// <summary>Nothing is drawn here, so there is no renderer to register.</summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
