// Stands in for the Senticode.Xamarin.Tools.MVVM library: validation rules, a validated value, the entry line colour, the first error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Validations.Interfaces;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.MVVM.Validations.Interfaces
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}

namespace Senticode.Xamarin.Tools.MVVM.Validations.Behaviors
{
    /// <summary>The colour of an entry's underline, for the platform to draw; nothing draws it here.</summary>
    public static class LineColorBehavior
    {
        public static readonly BindableProperty ApplyLineColorProperty =
            BindableProperty.CreateAttached("ApplyLineColor", typeof(bool), typeof(LineColorBehavior), false);

        public static readonly BindableProperty LineColorProperty =
            BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(LineColorBehavior), Color.Default);
    }
}

namespace Senticode.Xamarin.Tools.MVVM.Validations.Converters
{
    /// <summary>The first validation error (a list of errors, or one error text); for a bool target, whether there is one.</summary>
    public class FirstValidationErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var error = value as string ?? (value as IEnumerable<string>)?.FirstOrDefault();
            return targetType == typeof(bool) ? !string.IsNullOrEmpty(error) : error;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

namespace Senticode.Xamarin.Tools.MVVM.Validations
{
    /// <summary>A value and its rules: Validate keeps the messages of the rules the value breaks, valid when there are none.</summary>
    public class ValidatableObject<T> : ModelBase
    {
        private T _value;
        private bool _isValid = true;
        private List<string> _errors = new List<string>();
        private ICommand _validateCommand;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public T Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public bool IsValid
        {
            get => _isValid;
            private set => SetProperty(ref _isValid, value);
        }

        public List<string> Errors
        {
            get => _errors;
            private set => SetProperty(ref _errors, value);
        }

        public ICommand ValidateCommand => _validateCommand ??= new Command(() => Validate());

        public bool Validate()
        {
            Errors = Validations.Where(rule => !rule.Check(Value)).Select(rule => rule.ValidationMessage).ToList();
            return IsValid = Errors.Count == 0;
        }
    }
}
