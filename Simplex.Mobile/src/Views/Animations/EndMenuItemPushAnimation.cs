/*
 * On iOS only, fades the animated View, not the sender, back to full opacity over 20 ms to end a
 * menu item press; errors are ignored, and other platforms do nothing.
 */
using System;
using System.Threading.Tasks;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Xamarin.Forms;

namespace Simplex.Mobile.Views.Animations
{
    internal class EndMenuItemPushAnimation : ExternalObjectAnimationBase
    {
        public override async Task Play(View sender)
        {
            if (Device.RuntimePlatform == nameof(Device.iOS))
                try
                {
                    await View.FadeTo(1, 20);
                }
                catch (Exception)
                {
                }
        }
    }
}
