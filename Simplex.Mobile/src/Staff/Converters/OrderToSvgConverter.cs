/*
 * Picks a chevron icon key from an Order value. Ascending gives the up chevron and every other
 * Order value gives the down chevron.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile.Resources;

namespace Simplex.Mobile.Staff.Converters
{
    internal class OrderToSvgConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Order order)
            {
                switch (order)
                {
                    case (Order.Ascending): return SvgKeys.Chevrons_up;
                    default:                return SvgKeys.Chevrons_down;
                }
            }

            // Any value that is not an Order, null included, throws instead of returning a default
            // icon.
            throw new NotImplementedException();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
