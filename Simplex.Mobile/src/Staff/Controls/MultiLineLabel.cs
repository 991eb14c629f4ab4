using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Controls
{
    /// <summary>
    /// A label shown with a fixed number of lines; the default -1 keeps the platform's own line
    /// settings.
    /// </summary>
    public class MultiLineLabel : Label
    {
        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create(nameof(Lines), typeof(int), typeof(MultiLineLabel), -1);

        public int Lines
        {
            get => (int)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }
    }
}
