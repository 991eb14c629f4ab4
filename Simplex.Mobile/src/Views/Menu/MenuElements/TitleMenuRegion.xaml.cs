/*
 * A XAML-compiled Xamarin.Forms view that exposes a bindable MenuKind value, PreviousMenu, which
 * defaults to Main until set or bound.
 */
#pragma warning disable CS1591

using Simplex.Mobile.Commands.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu.MenuElements
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TitleMenuRegion : ContentView
	{
		public TitleMenuRegion ()
		{
			// Builds the children declared in the paired XAML file.
			InitializeComponent ();
		}

		public static readonly BindableProperty PreviousMenuProperty =
			BindableProperty.Create ("PreviousMenu", typeof(MenuKind), typeof(TitleMenuRegion), MenuKind.Main);

		/// <summary>
		/// The CLR wrapper goes through GetValue and SetValue, so bindings and styles see the same
		/// value.
		/// </summary>
		public MenuKind PreviousMenu {
			get => (MenuKind)GetValue (PreviousMenuProperty);
			set => SetValue (PreviousMenuProperty, value);
		}
	}
}
