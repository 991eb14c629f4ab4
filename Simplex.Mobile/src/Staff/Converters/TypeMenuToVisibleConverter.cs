/*
 * Returns true for any MenuKind value, whichever member it is, and false for null or any other
 * type. Only the type of the bound value decides the result.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Commands.Navigation;

namespace Simplex.Mobile.Staff.Converters
{
    internal class TypeMenuToVisibleConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MenuKind kind)
            {
               return true;
            }

            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so the converter only works in one-way bindings.
            throw new NotImplementedException();
        }
    }
}
