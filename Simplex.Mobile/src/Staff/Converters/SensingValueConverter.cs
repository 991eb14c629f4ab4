/*
 * Finds the sensor parameter whose Signal matches the string binding parameter through
 * GetParameter and returns its SensingElement. A non-sensor value, a non-string parameter or no
 * match gives null.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Models;
using Simplex.Mobile.Staff.Helpers;

namespace Simplex.Mobile.Staff.Converters
{
    internal class SensingValueConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SensorObject sensorObject && parameter is string signal)
            {
                // The lookup ignores case, skips null entries and takes the first match when
                // several parameters share a signal.
                return sensorObject.GetParameter(signal)?.SensingElement;
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
