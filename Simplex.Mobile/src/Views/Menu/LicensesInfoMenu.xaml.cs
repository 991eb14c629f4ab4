/*
 * Menu view whose content is defined entirely in its compiled XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensesInfoMenu
    {
        public LicensesInfoMenu()
        {
            // Builds the elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
