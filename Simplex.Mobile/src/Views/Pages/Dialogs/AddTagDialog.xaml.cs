/*
 * Code-behind for a XAML-compiled view whose constructor only builds the markup layout.
 */
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddTagDialog : ViewBase
	{
		public AddTagDialog()
		{
			// Named XAML elements stay null until this call builds them.
			this.InitializeComponent();
		}
	}
}
