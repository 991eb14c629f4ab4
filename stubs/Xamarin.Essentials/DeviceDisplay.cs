// Stand-in for Xamarin.Essentials.DeviceDisplay and DisplayInfo: the phone's screen as the Forms platform knows it.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var info = global::Xamarin.Forms.Device.Info;
                return new DisplayInfo(info.PixelScreenSize.Width, info.PixelScreenSize.Height, info.ScalingFactor);
            }
        }
    }

    /// <summary>
    /// Unlike Xamarin.Essentials' DisplayInfo, this struct carries no Orientation, Rotation or
    /// RefreshRate.
    /// </summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
