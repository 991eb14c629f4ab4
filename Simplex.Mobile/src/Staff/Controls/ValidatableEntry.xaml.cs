/*
 * Wraps an Entry in a bordered frame with a caption above it and an error label below it, all
 * bound to a validatable object in the BindingContext through its Value, IsValid, Errors and
 * ValidateCommand. The control's own properties pass straight through to the inner entry and its
 * behaviours. Each text change runs ValidateCommand. The border turns blue when Value is filled
 * and gray when it is empty. While IsValid is false, the error label is 16 high, and 0 otherwise.
 */
using System.Collections.Generic;
using Senticode.Xamarin.Tools.Core.Behaviors;
using Senticode.Xamarin.Tools.Core.Converters;
using Senticode.Xamarin.Tools.MVVM.Validations.Behaviors;
using Senticode.Xamarin.Tools.MVVM.Validations.Converters;
using Simplex.Mobile.Staff.Converters;
using Simplex.Mobile.Staff.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Staff.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidatableEntry : ContentView
    {
        /// <summary>
        /// Every property here defaults to two-way binding, so a value the control changes flows
        /// back to the bound source.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            "Placeholder", typeof(string), typeof(ValidatableEntry), null, BindingMode.TwoWay);

        /// <summary>
        /// Bound to the inner entry's IsPassword, so true hides the typed characters.
        /// </summary>
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            "IsPassword", typeof(bool), typeof(ValidatableEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Feeds the MaskedBehavior on the inner entry; a null mask leaves the text as typed.
        /// </summary>
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(
            "Mask", typeof(string), typeof(ValidatableEntry), null, BindingMode.TwoWay);

        /// <summary>
        /// Bound to the inner entry's Keyboard; the null default leaves the entry's own keyboard in
        /// place.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
            "Keyboard", typeof(Keyboard), typeof(ValidatableEntry), null, BindingMode.TwoWay);

        /// <summary>
        /// The error area is visible only while this is true, and the red triggers need it too, so
        /// with the false default an invalid value looks like a valid one.
        /// </summary>
        public static readonly BindableProperty IsEnabledErrorNotificationProperty = BindableProperty.Create(
            "IsEnabledErrorNotification", typeof(bool), typeof(ValidatableEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// InitializeComponent sets these fields; Root is this instance itself.
        /// </summary>
        private ContentView Root;
        private Entry Entry;
        private Label Label;

        /// <summary>
        /// The BindingContext must expose Value, IsValid, Errors and ValidateCommand, since the
        /// inner bindings read them by name.
        /// </summary>
        public ValidatableEntry()
        {
            InitializeComponent();
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public bool IsEnabledErrorNotification
        {
            get => (bool)GetValue(IsEnabledErrorNotificationProperty);
            set => SetValue(IsEnabledErrorNotificationProperty, value);
        }

        /// <summary>
        /// Builds the caption, bordered field and error label in code; the later red triggers
        /// override the blue/gray border when the value is invalid and notifications are on.
        /// </summary>
        private void InitializeComponent()
        {
            Root = this;

            var blackColor = new Color(0, 0, 0, 1);
            var errorColor = new Color(0.6901960968971252, 0, 0.125490203499794, 1);
            var greenColor = new Color(0, 0.6509804129600525, 0.6117647290229797, 1);

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("BlackColor", blackColor);
            resources.Add("ErrorColor", errorColor);
            resources.Add("GreenColor", greenColor);

            var largeSize = new OnPlatform<double> { Default = 18d };
            largeSize.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 16d });
            largeSize.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 18d });
            resources.Add("LargeSize", largeSize);

            var littleSize = new OnPlatform<double> { Default = 12d };
            littleSize.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 11d });
            resources.Add("LittleSize", littleSize);

            var validationErrorLabelStyle = new Style(typeof(Label));
            validationErrorLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = errorColor });
            validationErrorLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = littleSize });
            validationErrorLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("ValidationErrorLabelStyle", validationErrorLabelStyle);

            var entryStyle = new Style(typeof(Entry));
            var focusedTrigger = new Trigger(typeof(Entry)) { Property = VisualElement.IsFocusedProperty, Value = true };
            focusedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            entryStyle.Triggers.Add(focusedTrigger);
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = blackColor });
            entryStyle.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = Application.Current.Resources["ZalveroMainGray"] });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = largeSize });
            entryStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 });
            entryStyle.Setters.Add(new Setter { Property = LineColorBehavior.ApplyLineColorProperty, Value = true });
            entryStyle.Setters.Add(new Setter { Property = LineColorBehavior.LineColorProperty, Value = blackColor });
            var entryTextAlignment = new OnPlatform<TextAlignment> { Default = TextAlignment.Start };
            entryTextAlignment.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = TextAlignment.Center });
            entryStyle.Setters.Add(new Setter { Property = Entry.HorizontalTextAlignmentProperty, Value = entryTextAlignment });
            resources.Add("EntryStyle", entryStyle);

            resources.Add("14Double", 16d);
            resources.Add("0Double", 0d);

            var grid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(grid, 2);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var stackLayout = new StackLayout { Padding = new Thickness(0) };

            var frame = new Frame
            {
                BorderColor = Color.Black,
                CornerRadius = 5f,
                HorizontalOptions = LayoutOptions.Fill,
                HasShadow = false,
                Padding = new Thickness(2)
            };
            Grid.SetRow(frame, 0);
            Grid.SetRowSpan(frame, 2);

            var filledFrameTrigger = new MultiTrigger(typeof(Frame));
            filledFrameTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("BindingContext.Value", converter: new NullOrEmptyToFalseConverter(), source: this),
                Value = true
            });
            filledFrameTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Application.Current.Resources["ZalveroMainBlue"] });
            frame.Triggers.Add(filledFrameTrigger);

            var emptyFrameTrigger = new MultiTrigger(typeof(Frame));
            emptyFrameTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("BindingContext.Value", converter: new NullOrEmptyToFalseConverter(), source: this),
                Value = false
            });
            emptyFrameTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Application.Current.Resources["ZalveroMainGray"] });
            frame.Triggers.Add(emptyFrameTrigger);

            var invalidFrameTrigger = new MultiTrigger(typeof(Frame));
            invalidFrameTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsValid"), Value = false });
            invalidFrameTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsEnabledErrorNotification", source: this),
                Value = true
            });
            invalidFrameTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = errorColor });
            frame.Triggers.Add(invalidFrameTrigger);

            var entry = new Entry { Margin = new Thickness(5) };
            Entry = entry;
            entry.SetBinding(Entry.PlaceholderProperty, new Binding("Placeholder", source: this));
            entry.SetBinding(Entry.IsPasswordProperty, new Binding("IsPassword", source: this));
            entry.SetBinding(Entry.TextProperty, new Binding("Value", BindingMode.TwoWay));
            entry.SetBinding(InputView.KeyboardProperty, new Binding("Keyboard", source: this));
            entry.Style = entryStyle;
            entry.Effects.Add(new WithoutUnderlineEntryEffect());

            var validateBehavior = new EventToCommandBehavior();
            validateBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            validateBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ValidateCommand"));
            entry.Behaviors.Add(validateBehavior);

            var maskedBehavior = new MaskedBehavior();
            maskedBehavior.SetBinding(MaskedBehavior.MaskProperty, new Binding("Mask", source: this));
            entry.Behaviors.Add(maskedBehavior);

            var invalidEntryTrigger = new MultiTrigger(typeof(Entry));
            invalidEntryTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsValid"), Value = false });
            invalidEntryTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsEnabledErrorNotification", source: this),
                Value = true
            });
            invalidEntryTrigger.Setters.Add(new Setter { Property = LineColorBehavior.LineColorProperty, Value = errorColor });
            entry.Triggers.Add(invalidEntryTrigger);

            frame.Content = entry;
            stackLayout.Children.Add(frame);

            var errorView = new ContentView { Margin = new Thickness(15, 0) };
            errorView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabledErrorNotification", source: this));

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding("Errors", converter: new FirstValidationErrorConverter()));
            errorLabel.Style = validationErrorLabelStyle;
            errorLabel.HorizontalOptions = LayoutOptions.Start;
            errorLabel.VerticalTextAlignment = TextAlignment.Center;
            var heightConverter = new BoolToValueConverter
            {
                FalseValue = resources["14Double"],
                TrueValue = resources["0Double"]
            };
            errorLabel.SetBinding(VisualElement.HeightRequestProperty, new Binding("IsValid", converter: heightConverter));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", converter: new NullOrEmptyToFalseConverter(), source: errorLabel));
            errorLabel.VerticalOptions = LayoutOptions.End;

            errorView.Content = errorLabel;
            stackLayout.Children.Add(errorView);
            grid.Children.Add(stackLayout);

            var label = new Label
            {
                Margin = new Thickness(15, -10),
                TextColor = (Color)Application.Current.Resources["ZalveroMainBlue"],
                BackgroundColor = (Color)Application.Current.Resources["MainBackgroundColor"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Label = label;
            Grid.SetRow(label, 0);
            label.SetBinding(Label.TextProperty, new Binding("Placeholder", source: this));

            var emptyLabelTrigger = new MultiTrigger(typeof(Label));
            emptyLabelTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("BindingContext.Value", converter: new NullOrEmptyToFalseConverter(), source: this),
                Value = false
            });
            emptyLabelTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            label.Triggers.Add(emptyLabelTrigger);

            var invalidLabelTrigger = new MultiTrigger(typeof(Label));
            invalidLabelTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsValid"), Value = false });
            invalidLabelTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsEnabledErrorNotification", source: this),
                Value = true
            });
            invalidLabelTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = errorColor });
            label.Triggers.Add(invalidLabelTrigger);

            grid.Children.Add(label);

            Content = grid;
        }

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
            // Unlike InitializeComponent, Root here is whatever element carries that name, not
            // necessarily this instance.
            Root = this.FindByName<ContentView>("Root");
            Entry = this.FindByName<Entry>("Entry");
            Label = this.FindByName<Label>("Label");
        }
#pragma warning restore xamls
    }
}
