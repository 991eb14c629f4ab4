/*
 * Extension helpers over sensor data. GetParameter finds a parameter by signal name, and
 * GetYesNoLocalizedValue turns a parameter's SensingElement into the localized yes or no text.
 */
using System;
using System.Linq;
using Simplex.Common.Interfaces.Models.Sensor.SensorUIObject;
using Simplex.Common.Strings;
using Simplex.Mobile.Models;
using Senticode.Xamarin.Tools.Core.Localize;

namespace Simplex.Mobile.Staff.Helpers
{
    internal static class SensorObjectExtension
    {
        public static ISensorParameter GetParameter(this SensorObject sensorObject, string signal)
        {
            if (sensorObject?.Parameters == null)
            {
                return null;
            }

            // Null entries are skipped and the signal match ignores case. The first match wins, so
            // later parameters with the same signal are never returned.
            return sensorObject.Parameters.Where(p => p != null)
                               .FirstOrDefault(p => string.Equals(p.Signal, signal, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetYesNoLocalizedValue(this ISensorParameter yesNoParameter)
        {
            // Compares SensingElement with the plain Yes key ignoring case. Any other value, null
            // included, gives the localized No, and a null parameter throws.
            return !string.Equals(yesNoParameter.SensingElement, ResourceKeys.Yes, StringComparison.OrdinalIgnoreCase) ? ResourceKeys.No.L() : ResourceKeys.Yes.L();
        }
    }
}
