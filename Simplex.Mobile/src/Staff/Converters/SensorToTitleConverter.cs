/*
 * Builds a sensor title by joining its supplier, signal name and signal type with ", " in that
 * order, skipping any that are null or empty. For example, supplier "A" and type "T" with no name
 * give "A, T".
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Models;

namespace Simplex.Mobile.Staff.Converters
{
    public class SensorToTitleConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SensorObject sensorObject)
            {
                // Starts empty, so a sensor with none of the three fields yields an empty string,
                // the same as a non-sensor value.
                string result = "";
                if (!string.IsNullOrEmpty(sensorObject.SensorSupplier))
                {
                    result += sensorObject.SensorSupplier;
                }

                if (!string.IsNullOrEmpty(sensorObject.SignalName))
                {
                    // The separator is added only after earlier text, so the title never begins
                    // with a comma whichever fields are missing.
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += ", " + sensorObject.SignalName;
                    }
                    else
                    {
                        result += sensorObject.SignalName;
                    }
                }

                // Same rule as for the name, so the type follows a comma only when the supplier or
                // the name was added.
                if (!string.IsNullOrEmpty(sensorObject.SignalType))
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += ", " + sensorObject.SignalType;
                    }
                    else
                    {
                        result += sensorObject.SignalType;
                    }
                }

                return result;
            }

            return string.Empty;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
