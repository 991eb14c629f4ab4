/*
 * Code-behind for a view whose layout comes from compiled XAML; constructing it only loads that
 * markup.
 */
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarScannerDialog : ViewBase
    {
        public BarScannerDialog()
        {
            // Creates the XAML-declared controls, which are unavailable before this call returns.
            InitializeComponent();
        }
    }
}
