/*
 * Xamarin.Forms content view whose layout is defined in XAML compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutMenu : ContentView
    {
        public AboutMenu()
        {
            // Builds the view's children from the XAML markup.
            InitializeComponent();
        }
    }
}
