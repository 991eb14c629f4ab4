/*
 * Estimates how many lines a string needs when each line holds the character count given as the
 * string binding parameter.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;

namespace Simplex.Mobile.Staff.Converters
{
    public class MaxTextLengthToLinesCountConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str && int.TryParse(parameter as string, out int maxTextLength))
            {
                // Returns a double. For example, 45 characters with parameter "20" gives 2.25,
                // which rounds up to 3, and an empty string gives 0.
                return Math.Ceiling((double) str.Length / maxTextLength);
            }

            // A non-string value or a missing or non-numeric parameter gives the int 1, not a
            // double.
            return 1;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
