using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;

namespace Simplex.Mobile.Staff.Converters
{

    /// <summary>
    ///     Converts value to false if value is null or empty.
    ///     <remarks>
    ///         Converts other values to true.
    ///     </remarks>
    /// </summary>
    
    public class NullOrEmptyToFalseConverter : ValueConverterBase
    {
        /// <summary>
        /// Whitespace-only strings count as non-empty and give true.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                return !string.IsNullOrEmpty(str);
            }

            return value != null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
