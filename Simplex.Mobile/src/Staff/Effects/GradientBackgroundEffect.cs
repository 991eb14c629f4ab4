/*
 * Declares a routing effect resolved by the id Simplex.GradientBackgroundEffect. Its gradient
 * settings live in a separate GradientColor object whose colors, direction and fill flag are
 * bindable properties.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Effects
{
    public class GradientBackgroundEffect : RoutingEffect
    {
        public GradientBackgroundEffect() : base("Simplex.GradientBackgroundEffect")
        {
        }

        /// <summary>
        /// A plain property with no change notification, and null until assigned. Only changes to
        /// the GradientColor's own bindable properties are announced.
        /// </summary>
        public GradientColor GradientColor { get; set; }
    }

    public class GradientColor : BindableObject
    {
        /// <summary>
        /// Defaults to null, so no gradient colors exist until a sequence is assigned.
        /// </summary>
        public static readonly BindableProperty ColorsProperty = BindableProperty.Create(
            nameof(Colors),
            typeof(IEnumerable<Color>),
            typeof(GradientColor),
            null);

        /// <summary>
        /// Defaults to ToRight when no direction is set.
        /// </summary>
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(
            nameof(Direction),
            typeof(GradientDirection),
            typeof(GradientColor),
            GradientDirection.ToRight);

        /// <summary>
        /// Defaults to true when not set.
        /// </summary>
        public static readonly BindableProperty IsFloodedProperty = BindableProperty.Create(
            nameof(IsFlooded),
            typeof(bool),
            typeof(GradientColor),
            true);

        public IEnumerable<Color> Colors
        {
            get => (IEnumerable<Color>) GetValue(ColorsProperty);
            set => SetValue(ColorsProperty, value);
        }

        public GradientDirection Direction
        {
            get => (GradientDirection) GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        public bool IsFlooded
        {
            get => (bool) GetValue(IsFloodedProperty);
            set => SetValue(IsFloodedProperty, value);
        }
    }
}
