/*
 * Uses a single Label as its whole content and keeps that label's character in step with the
 * bindable IsChecked property. Both the property-changed callback and the constructor call
 * UpdateMark, which writes one of two characters depending on IsChecked.
 */
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Controls
{
    /// <summary>
    /// A radio mark that shows whether IsChecked is set.
    /// </summary>
    public class RadioControl : ContentView
    {
        /// <summary>
        /// Defaults to false. The callback fires only when the value actually changes, so the
        /// constructor has to draw the initial mark itself.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked),
            typeof(bool), typeof(RadioControl), false, propertyChanged: (bindable, oldValue, newValue) =>
                ((RadioControl)bindable).UpdateMark());

        private readonly Label _mark = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontSize = 20
        };

        public RadioControl()
        {
            Content = _mark;
            UpdateMark();
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        private void UpdateMark()
        {
            _mark.Text = IsChecked ? "\u25C9" : "\u25CB";
        }
    }
}
