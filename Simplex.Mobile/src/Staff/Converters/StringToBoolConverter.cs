/*
 * Reads the value's text as a boolean and returns false when it cannot.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;

namespace Simplex.Mobile.Staff.Converters
{
    internal class StringToBoolConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The return value of TryParse is ignored. null, text other than true or false in any
            // letter case, or a failed parse leaves the result at false.
            bool.TryParse(value?.ToString(), out bool result);
            return result;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
