/*
 * Paints a Forms element's native container with a linear gradient. The colors come from the
 * GradientColor held by a GradientBackgroundEffect on the same element. On attach the effect finds
 * that GradientColor, subscribes to its PropertyChanged event and draws once; every later property
 * change rebuilds the whole drawable. OnDetached unsubscribes and drops the reference, but the
 * last background stays on the container.
 */
using System.ComponentModel;
using System.Linq;
using Android.Graphics.Drawables;
using Simplex.Mobile.Staff.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using GradientColor = Simplex.Mobile.Staff.Effects.GradientColor;

[assembly: ExportEffect(typeof(Simplex.Mobile.Android.Effects.GradientBackgroundPlatformEffect), "GradientBackgroundEffect")]

namespace Simplex.Mobile.Android.Effects
{
    public class GradientBackgroundPlatformEffect : PlatformEffect
    {
        /// <summary>
        /// Set only between attach and detach; it holds the instance being listened to, so that the
        /// same instance is unsubscribed.
        /// </summary>
        public GradientColor GradientColor { get; set; }

        protected override void OnAttached()
        {
            GradientColor =
                (Element.Effects.FirstOrDefault(x => x is GradientBackgroundEffect) as GradientBackgroundEffect)
                ?.GradientColor;
            if (GradientColor != null)
            {
                GradientColor.PropertyChanged += GradientColorOnPropertyChanged;
            }

            SetBackgroundToNativeControl(ConvertBackground(GradientColor));
        }

        protected override void OnDetached()
        {
            if (GradientColor != null)
            {
                GradientColor.PropertyChanged -= GradientColorOnPropertyChanged;
            }

            GradientColor = null;
        }

        /// <summary>
        /// Each direction names where the gradient runs to: ToLeft maps to RightLeft, so the first
        /// color sits on the right and the last on the left.
        /// </summary>
        protected GradientDrawable ConvertBackground(GradientColor gradientColor)
        {
            // Each Forms color becomes a packed ARGB int, kept in list order; GradientDrawable
            // spreads them evenly along the orientation, so with three colors the middle one sits
            // halfway.
            int[] colors = gradientColor.Colors.Select(x => x.ToAndroid().ToArgb()).ToArray();
            switch (gradientColor.Direction)
            {
                case GradientDirection.ToLeft:
                    return new GradientDrawable(GradientDrawable.Orientation.RightLeft, colors);
                case GradientDirection.ToRight:
                    return new GradientDrawable(GradientDrawable.Orientation.LeftRight, colors);
                case GradientDirection.ToTop:
                    return new GradientDrawable(GradientDrawable.Orientation.BottomTop, colors);
                case GradientDirection.ToBottom:
                    return new GradientDrawable(GradientDrawable.Orientation.TopBottom, colors);
                // Diagonals follow the same rule: ToTopLeft starts at the bottom-right corner
                // (BrTl) and ends at the top-left.
                case GradientDirection.ToTopLeft:
                    return new GradientDrawable(GradientDrawable.Orientation.BrTl, colors);
                case GradientDirection.ToTopRight:
                    return new GradientDrawable(GradientDrawable.Orientation.BlTr, colors);
                case GradientDirection.ToBottomLeft:
                    return new GradientDrawable(GradientDrawable.Orientation.TrBl, colors);
                case GradientDirection.ToBottomRight:
                    return new GradientDrawable(GradientDrawable.Orientation.TlBr, colors);
            }

            // Any direction value not listed above falls back to left-to-right.
            return new GradientDrawable(GradientDrawable.Orientation.LeftRight, colors);
        }

        private void SetBackgroundToNativeControl(GradientDrawable brush)
        {
            // The gradient goes on the Container, not the Control, so it covers the whole element,
            // including layouts that have no native control.
            Container.Background = brush;
        }

        private void GradientColorOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            SetBackgroundToNativeControl(ConvertBackground(GradientColor));
        }
    }
}
