/*
 * Code-behind for a XAML resource dictionary that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.SimpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabsResourceDictionary : ResourceDictionary
    {
        public TabsResourceDictionary()
        {
            // Loads the resources declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
