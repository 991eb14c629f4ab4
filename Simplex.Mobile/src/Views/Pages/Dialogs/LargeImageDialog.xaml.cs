/*
 * Dialog view whose layout comes entirely from its XAML, compiled at build time.
 */
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LargeImageDialog : ViewBase
    {
		public LargeImageDialog()
		{
			// Builds the XAML-declared content; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
