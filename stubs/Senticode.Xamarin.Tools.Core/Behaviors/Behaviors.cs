// Stands in for the Senticode.Xamarin.Tools.Core library: behaviours of views and entries, and a bool converter.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.Core.Behaviors
{
    /// <summary>Runs Command whenever the attached view raises the event named EventName.</summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private EventInfo _event;
        private Delegate _handler;
        private View _view;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            // A behaviour does not inherit the view's binding context, so it follows it by hand.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName);
            _handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = _view.BindingContext;

        private void OnEvent(object sender, EventArgs e)
        {
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }

    /// <summary>Keeps an entry's text in the shape of Mask: 'X' takes a typed character, any other character is put in as it stands.</summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedBehavior));

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var mask = Mask;
            var text = e.NewTextValue;
            if (string.IsNullOrEmpty(mask) || string.IsNullOrEmpty(text))
            {
                return;
            }

            var result = new StringBuilder();
            var i = 0;
            for (var m = 0; m < mask.Length && i < text.Length; m++)
            {
                if (mask[m] == 'X')
                {
                    result.Append(text[i++]);
                }
                else
                {
                    result.Append(mask[m]);
                    if (text[i] == mask[m])
                    {
                        i++;
                    }
                }
            }

            if (result.ToString() != text)
            {
                ((Entry)sender).Text = result.ToString();
            }
        }
    }
}

namespace Senticode.Xamarin.Tools.Core.Converters
{
    /// <summary>TrueValue for true, FalseValue otherwise.</summary>
    public class BoolToValueConverter : IValueConverter
    {
        public object TrueValue { get; set; }

        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
