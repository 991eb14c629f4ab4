/*
 * Code-behind for a Xamarin.Forms XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageMenu
    {
        public LanguageMenu()
        {
            // Builds the controls declared in the XAML before anything uses them.
            InitializeComponent();
        }
    }
}
