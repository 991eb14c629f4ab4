/*
 * Content view code-behind whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu.MenuElements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemView : ContentView
    {
        public MenuItemView()
        {
            // Builds the XAML-declared layout into this view during construction.
            InitializeComponent();
        }
    }
}
