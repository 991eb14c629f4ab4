// Stand-in for ZXing.Net.Mobile.Forms.ZXingDefaultOverlay: the layout laid over the camera view.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
    }
}
