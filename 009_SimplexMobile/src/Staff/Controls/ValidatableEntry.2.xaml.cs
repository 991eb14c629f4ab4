namespace Simplex.Mobile.Staff.Controls
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ValidatableEntry : ContentView
    {
        /// <summary>
        /// Every property here defaults to two-way binding, so a value the control changes flows
        /// back to the bound source.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            "Placeholder", typeof(string), typeof(ValidatableEntry), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            "IsPassword", typeof(bool), typeof(ValidatableEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty MaskProperty = BindableProperty.Create(
            "Mask", typeof(string), typeof(ValidatableEntry), null, BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
            "Keyboard", typeof(Keyboard), typeof(ValidatableEntry), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsEnabledErrorNotificationProperty = BindableProperty.Create(
            "IsEnabledErrorNotification", typeof(bool), typeof(ValidatableEntry), false, BindingMode.TwoWay);

#pragma warning disable xamls
        /// <summary>
        /// Looks up the named elements from the XAML by name, so these names must match the x:Name
        /// values in the markup or the fields stay null.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Must run before the lookups below, since the named elements exist only once the XAML
            // has loaded.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ValidatableEntry));
            Root = this.FindByName<ContentView>("Root");
            Entry = this.FindByName<Entry>("Entry");
            Label = this.FindByName<Label>("Label");
        }
#pragma warning restore xamls
    }
}
