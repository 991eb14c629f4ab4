/*
 * Backs Uri with a bindable property so it can be data-bound, and attaches one tap recognizer at
 * construction.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Controls
{
    /// <summary>
    /// Underlined text that opens its Uri in the browser when tapped.
    /// </summary>
    public class LinkLabel : Label
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(LinkLabel));

        public LinkLabel()
        {
            TextDecorations = TextDecorations.Underline;
            // Uri is read only when the tap fires, so later changes count. A null Uri makes
            // System.Uri throw ArgumentNullException, and a malformed one UriFormatException.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => await Launcher.TryOpenAsync(new System.Uri(Uri))) });
        }

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
