/*
 * Passes a sensor's CompatibleModules straight through and returns null for any value that is not
 * a SensorObject. The reverse direction also returns null.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Models;

namespace Simplex.Mobile.Staff.Converters
{
    internal class CompatibleModulesConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SensorObject sensorObject)
            {
                return sensorObject.CompatibleModules;
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
