/*
 * On iOS only, dims the animated View, not the sender, to 60% opacity over 80 ms as a menu item
 * press starts; errors are ignored, and other platforms do nothing.
 */
using System;
using System.Threading.Tasks;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Xamarin.Forms;

namespace Simplex.Mobile.Views.Animations
{
    internal class StartMenuItemPushAnimation : ExternalObjectAnimationBase
    {
        public override async Task Play(View sender)
        {
            if (Device.RuntimePlatform == nameof(Device.iOS))
                try
                {
                    await View.FadeTo(0.6, 80);
                }
                catch (Exception)
                {
                }
        }
    }
}
