/*
 * Defines a XAML-compiled page whose constructor only builds its XAML-declared layout.
 */
namespace Simplex.Mobile.Views.Pages
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class AboutPage : Senticode.Xamarin.Tools.MVVM.Abstractions.PageBase
	{
		public AboutPage()
		{
			// Creates the controls declared in the paired XAML markup.
			InitializeComponent();
		}
	}
}
