/*
 * Takes the new text out of a TextChangedEventArgs and gives an empty string for any other value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Converters
{
    public class TextChangedEventArgsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TextChangedEventArgs args)
            {
                return args.NewTextValue;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back-conversion wraps the value's text as the new text with an empty old text, and a
            // null value throws NullReferenceException.
            return new TextChangedEventArgs(string.Empty, value.ToString());
        }
    }
}
