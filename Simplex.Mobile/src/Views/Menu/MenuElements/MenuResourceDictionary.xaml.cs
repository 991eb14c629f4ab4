/*
 * Code-behind for a build-time-compiled XAML resource dictionary whose constructor loads its
 * declared resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu.MenuElements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuResourceDictionary : ResourceDictionary
    {
        public MenuResourceDictionary()
        {
            // Without this call the dictionary holds none of the resources declared in its XAML.
            InitializeComponent();
        }
    }
}
