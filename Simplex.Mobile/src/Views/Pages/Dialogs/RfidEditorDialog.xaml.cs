/*
 * Code-behind for a dialog view whose XAML markup is compiled at build time.
 */
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RfIdEditorDialog : ViewBase
    {
        public RfIdEditorDialog()
        {
            // Builds the controls declared in the paired XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
