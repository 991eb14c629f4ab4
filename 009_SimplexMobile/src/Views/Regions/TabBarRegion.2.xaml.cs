namespace Simplex.Mobile.Views.Regions
{
	public partial class TabBarRegion : Xamarin.Forms.ContentView
	{
		/// <summary>
		/// OneWay: the view only reads the selected tab and never pushes it back. Unset, it holds
		/// the enum's default value.
		/// </summary>
		public readonly static Xamarin.Forms.BindableProperty SelectedPageProperty = Xamarin.Forms.BindableProperty.Create(
			nameof(SelectedPage),
			typeof(Simplex.Common.Interfaces.Enums.TabPageKind),
			typeof(TabBarRegion),
			default(Simplex.Common.Interfaces.Enums.TabPageKind),
			Xamarin.Forms.BindingMode.OneWay);
	}
}
