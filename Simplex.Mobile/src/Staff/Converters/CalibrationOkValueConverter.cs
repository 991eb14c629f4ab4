/*
 * Turns a sensor's last calibration date and calibration interval into a due-time text. The date
 * string is tried as MM/dd/yyyy and then as yyyy-MM-dd, and the interval is read as a whole number
 * of months. The due date is the calibration date plus that many months. GetNotExpiredDueDateText
 * then puts the time left into days, months or years, or gives the overdue message. A missing or
 * unparsable date or interval gives the no-calibration-data message, and a value that is not a
 * sensor gives null.
 */
using System;
using System.Globalization;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Common.Strings;
using Simplex.Mobile.Models;

namespace Simplex.Mobile.Staff.Converters
{
    internal class CalibrationOkValueConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SensorObject sensorObject = value as SensorObject;

            if (sensorObject == null)
            {
                return null;
            }

            // Exact invariant-culture parsing, so a date in any other layout or with a time part
            // fails both attempts.
            bool isMonthFirstDate = DateTime.TryParseExact(sensorObject.SensorLastCalibration, "MM/dd/yyyy",
                                                           CultureInfo.InvariantCulture, DateTimeStyles.None,
                                                           out DateTime monthFirstDate);

            bool     isYearFirstDate = false;
            DateTime yearFirstDate   = DateTime.MinValue;

            if (!isMonthFirstDate)
            {
                isYearFirstDate = DateTime.TryParseExact(sensorObject.SensorLastCalibration, "yyyy-MM-dd",
                                                         CultureInfo.InvariantCulture, DateTimeStyles.None,
                                                         out yearFirstDate);
            }

            // int.TryParse accepts a negative interval, which moves the due date earlier and
            // usually into the overdue case.
            bool isCalInterval = int.TryParse(sensorObject.SensorCalInterval, out int calibrationInterval);

            if ((isMonthFirstDate || isYearFirstDate) && isCalInterval)
            {
                // Date drops any time part. AddMonths clamps to the last valid day, so a
                // calibration on the 31st plus one month can land on the 30th or earlier.
                return GetNotExpiredDueDateText(isMonthFirstDate
                                                    ? monthFirstDate.Date.AddMonths(calibrationInterval)
                                                    : yearFirstDate.Date.AddMonths(calibrationInterval));
            }

            return ResourceKeys.NoCalibrationDataMessage.L();
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }


        /// <summary>
        /// The parsed due date has no time zone but is subtracted from UtcNow as a plain clock
        /// value, so the days left change at UTC midnight.
        /// </summary>
        private static string GetNotExpiredDueDateText(DateTime overdue)
        {
            double hours     = (overdue - DateTime.UtcNow).TotalHours;
            double dueInDays = hours / 24;

            // Ceiling rounds a partial day up. At -0.5 days it gives 0, which counts as overdue,
            // and at 0.2 days it gives 1, which falls through to the one-day text.
            if (Math.Ceiling(dueInDays) <= 0)
            {
                return ResourceKeys.CalibrationOverdueMessage.L();
            }

            if (Math.Ceiling(dueInDays) == 1)
            {
                return "1 " + ResourceKeys.DaysText.L();
            }

            // Counts up to the length of the current local month (28 to 31) are shown as whole
            // days, e.g. 17.3 days shows as 18.
            if (Math.Ceiling(dueInDays) <= DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month))
            {
                return $"{Math.Ceiling(dueInDays)} {ResourceKeys.DaysText.L()}"; 
            }

            // Beyond the length of the current month a month or year count is returned, whatever
            // the days of the month of today and of the due date.
            if (Math.Ceiling(dueInDays) > DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month))
            {
                // A month is taken as 30 days, e.g. 40 days gives 1.33 and falls in the one-month
                // branch.
                double dueInMonths = dueInDays / 30;
                

                if (dueInMonths < 1.5)
                {
                    return "1 " + ResourceKeys.MonthsText.L();
                }


                // Math.Round rounds halves to even. 45 days gives 1.5, which shows as 2 months,
                // and 75 days gives 2.5, which also shows as 2.
                if (dueInMonths < 11.5)
                {
                    return $"{Math.Round(dueInMonths)} {ResourceKeys.MonthsText.L()}";
                }

                // From 11.5 to under 18 months, i.e. 345 to under 540 days, the text is one year.
                if (dueInMonths >= 11.5 && dueInMonths < 18)
                {
                    return "1 " + ResourceKeys.YearsText.L();
                }

                if (dueInMonths >= 18)
                {
                    // Halves round to even here too. 18 months gives 1.5 and shows as 2 years, and
                    // 600 days gives 20 months, about 1.67, and shows as 2 years.
                    return $"{Math.Round(dueInMonths / 12)} {ResourceKeys.YearsText.L()}";
                }
            }

            return ResourceKeys.CalibrationOverdueMessage.L();
        }
    }
}
