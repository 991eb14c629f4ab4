/*
 * Turns an ordinary tap on the Android view into a command. While the effect is attached, a click
 * on the native control, or on the container when there is no control, runs the command from
 * ShortPressedEffect's attached properties with its parameter. The _attached flag keeps the click
 * handler from being added twice, or removed when it was never added.
 */
using System;
using Android.Content;
using Android.Views;
using Simplex.Mobile.Staff.Effects;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Simplex.Mobile.Android.Effects.AndroidShortPressedEffect), "ShortPressedEffect")]

namespace Simplex.Mobile.Android.Effects
{
    public class AndroidShortPressedEffect : PlatformEffect
    {
        private bool _attached;

        /// <summary>
        /// Has no body; platform startup code can call it to reference this type and force the
        /// assembly holding the ExportEffect attribute to load.
        /// </summary>
        public static void Initialize()
        { }

        protected override void OnAttached()
        {
            if (!_attached)
            {
                if (Control != null)
                {
                    Control.Clickable = true;
                    Control.Click += Control_Click;
                }
                else
                {
                    Container.Clickable = true;
                    Container.Click += Control_Click;
                }
                _attached = true;
            }
        }

        private void Control_Click(object sender, EventArgs e)
        {
            // A null command leaves the tap with no effect.
            var command = ShortPressedEffect.GetCommand(Element);
            command?.Execute(ShortPressedEffect.GetCommandParameter(Element));
        }

        protected override void OnDetached()
        {
            if (_attached)
            {
                if (Control != null)
                {
                    Control.Clickable = true;
                    Control.Click -= Control_Click;
                }
                else
                {
                    Container.Clickable = true;
                    Container.Click -= Control_Click;
                }

                _attached = false;
            }
        }
    }
}
