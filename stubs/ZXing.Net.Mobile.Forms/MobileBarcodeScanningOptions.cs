// Stand-in for ZXing.Mobile.MobileBarcodeScanningOptions: the scanner's pacing, in milliseconds.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Wait before a frame the camera shows is analysed.</summary>
        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        /// <summary>Time after a result during which no further result is reported.</summary>
        public int DelayBetweenContinuousScans { get; set; } = 1000;
    }
}
