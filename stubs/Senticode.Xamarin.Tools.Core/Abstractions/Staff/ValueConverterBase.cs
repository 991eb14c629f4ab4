// Stands in for the Senticode.Xamarin.Tools.Core library: the base of the app's value converters.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.Core.Abstractions.Staff
{
    public abstract class ValueConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>An animation of another view, played by an animated command (View is bindable, e.g. to a named element).</summary>
    public abstract class ExternalObjectAnimationBase : BindableObject
    {
        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(View), typeof(ExternalObjectAnimationBase));

        public View View
        {
            get => (View)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public abstract System.Threading.Tasks.Task Play(View sender);
    }
}
