/*
 * Returns true only for three exact role names. Null, empty text, other names and non-string
 * values all give false.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;


namespace Simplex.Mobile.Staff.Converters
{
    public class RoleToBooleanConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string roleName)
            {
                if (string.IsNullOrEmpty(roleName))
                {
                    return false;
                }

                // String equality is ordinal and case-sensitive, so "admin" or a name with a
                // trailing space gives false.
                return roleName == "Admin" || roleName == "Editor" || roleName == "Organization admin";
            }

            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
