// Stand-in for FFImageLoading.Svg.Forms.SvgCachedImage: a cached image view for SVG sources; nothing is drawn here.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        /// <summary>Nothing is drawn here, so there is no SVG renderer to register.</summary>
        public static void Init()
        {
        }
    }
}
