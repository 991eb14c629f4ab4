/*
 * Registers a platform effect under the "Simplex" group name that turns a long press on the
 * Android view into running the command stored on the Forms element through LongPressedEffect's
 * attached properties. OnAttached hooks the native control if there is one, or the container
 * otherwise, and OnDetached unhooks the same view. The _attached flag turns repeated attach or
 * detach calls into no-ops, so the handler is subscribed at most once.
 */
using Android.Content;
using Android.Views;
using Simplex.Mobile.Staff.Effects;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("Simplex")]
[assembly: Xamarin.Forms.ExportEffect(typeof(Simplex.Mobile.Android.Effects.AndroidLongPressedEffect), "LongPressedEffect")]
namespace Simplex.Mobile.Android.Effects
{
    public class AndroidLongPressedEffect : PlatformEffect
    {
        private bool _attached;
        public static void Initialize()
        {
            // Leave blank, used to initialize assembly on Forms side
        }

        protected override void OnAttached()
        {
            if (!_attached)
            {
                // Views without a native control have only a Container, so the long-click listener
                // goes there instead.
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick += Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick += Control_LongClick;
                }
                _attached = true;
            }
        }

        private void Control_LongClick(object sender, View.LongClickEventArgs e)
        {
            // The command and its parameter are read at press time, so later binding changes take
            // effect without reattaching; a null command makes the press do nothing.
            var command = LongPressedEffect.GetCommand(Element);
            command?.Execute(LongPressedEffect.GetCommandParameter(Element));
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                if (Control != null)
                {
                    Control.LongClickable = true;
                    Control.LongClick -= Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;
                    Container.LongClick -= Control_LongClick;
                }

                _attached = false;
            }
        }
    }
}
