using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Controls
{
    /// <summary>
    /// A button for text of several lines, aligned as HorizontalTextAlignment says.
    /// </summary>
    public class MultilineButton : Button
    {
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(
            nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(MultilineButton), TextAlignment.Center);

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }
    }
}
