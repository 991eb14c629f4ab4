/*
 * Code-behind for a compiled XAML dialog page, whose constructor builds the view declared in
 * markup.
 */
using Senticode.Xamarin.Tools.Core.MarkupExtensions;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Common.Strings;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Resources;
using Simplex.Mobile.ViewModels.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoveTagTedsDialog
    {
        public RemoveTagTedsDialog()
        {
            // Generated from the XAML, this creates the declared controls; it must run before any
            // code reads those named elements.
            InitializeComponent();
        }
    }
}
