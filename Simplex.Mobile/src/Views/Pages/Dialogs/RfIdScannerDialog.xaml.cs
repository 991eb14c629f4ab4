/*
 * Code-behind that builds a compiled XAML view when constructed.
 */
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RfIdScannerDialog
    {
        public RfIdScannerDialog()
        {
            // Creates the XAML-declared elements; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
