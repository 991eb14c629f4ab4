/*
 * Picks a color for a sensor's calibration state by running CalibrationOkValueConverter on the
 * same value and comparing its text. The no-data or overdue messages give ValueNoColor, and any
 * other text, which is a remaining-time count, gives ValueYesColor. A value that is not a
 * SensorObject gives ValueUnknownColor.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Common.Strings;
using Simplex.Mobile.Models;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Converters
{
    internal class CalibrationOkColorConverter : ValueConverterBase
    {
        public Color ValueYesColor { get; set; }
        public Color ValueNoColor { get; set; }
        public Color ValueUnknownColor { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is SensorObject))
            {
                return ValueUnknownColor;
            }

            object result = new CalibrationOkValueConverter().Convert(value, targetType, parameter, culture);

            // The match is by exact text against the same ResourceKeys L() strings that the value
            // converter returns, so any change to those returns must be mirrored here. The result
            // is never null here, because the value is already known to be a SensorObject.
            return result.ToString() == ResourceKeys.NoCalibrationDataMessage.L() ||
                   result.ToString() == ResourceKeys.CalibrationOverdueMessage.L()
                ? ValueNoColor
                : ValueYesColor;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
