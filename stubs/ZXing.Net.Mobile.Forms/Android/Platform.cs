// Stand-in for ZXing.Net.Mobile.Forms.Android.Platform: its start-up call.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>Nothing is drawn here, so there is no renderer to register.</summary>
        public static void Init()
        {
        }
    }
}
