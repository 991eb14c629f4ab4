#pragma warning disable CS1591

namespace Simplex.Mobile.Views.Menu.MenuElements
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class TitleMenuRegion : global::Xamarin.Forms.ContentView
	{
		/// <summary>
		/// Binding wiring happens in InitializeComponent, so PreviousMenu changes made before it
		/// are still read by the back-arrow binding.
		/// </summary>
		public TitleMenuRegion ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Defaults to MenuKind.Main, so a header placed without setting PreviousMenu sends the
		/// back tap to the main menu; the XAML tap recognizer passes this value as the navigation
		/// command's parameter.
		/// </summary>
		public static readonly global::Xamarin.Forms.BindableProperty PreviousMenuProperty =
			global::Xamarin.Forms.BindableProperty.Create ("PreviousMenu", typeof(global::Simplex.Mobile.Commands.Navigation.MenuKind), typeof(global::Simplex.Mobile.Views.Menu.MenuElements.TitleMenuRegion), global::Simplex.Mobile.Commands.Navigation.MenuKind.Main);

		public global::Simplex.Mobile.Commands.Navigation.MenuKind PreviousMenu {
			get => (global::Simplex.Mobile.Commands.Navigation.MenuKind)GetValue (PreviousMenuProperty);
			set => SetValue (PreviousMenuProperty, value);
		}
	}
}
