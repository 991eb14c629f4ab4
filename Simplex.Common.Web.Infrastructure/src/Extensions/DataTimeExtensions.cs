/*
 * Converts a DateTime to and from day.month.year hour:minute:second text. For example, 5 March
 * 2024 09:07:03 becomes 5.3.2024 09:07:03 and parses back to the same value, without milliseconds
 * or Kind.
 */
using System;
using System.Globalization;

namespace Simplex.Common.Web.Infrastructure.Extensions
{
	public static class DataTimeExtensions
	{
        public const string DATA_TIME_FORMAT = "MM.dd.yyyy HH:mm:ss";

		public static string ToHttpRequestString(this DateTime dateTime)
		{
			try
			{
				// The ## format leaves day and month unpadded, while 00 pads each time part to two
				// digits.
				return $"{dateTime.Day:##}.{dateTime.Month:##}.{dateTime.Year:####} {dateTime.Hour:00}:{dateTime.Minute:00}:{dateTime.Second:00}";
			}
			catch (Exception)
			{

                return dateTime.ToString(DATA_TIME_FORMAT, new CultureInfo("en"));
            }
		}

		public static DateTime FromHttpRequestString(this string dateTime)
		{
            try
			{
				string[] valueTimeSplitted = dateTime.Split(' ');
				string[] date = valueTimeSplitted[0].Split('.');
				string[] time = valueTimeSplitted[1].Split(':');
				int day = int.Parse(date[0]);
				int month = int.Parse(date[1]);
				int year = int.Parse(date[2]);
				int hour = int.Parse(time[0]);
				int min = int.Parse(time[1]);
				int sec = int.Parse(time[2]);
				return new DateTime(year, month, day, hour, min, sec);
			}
			catch
			{
                // The fallback expects month-first MM.dd.yyyy HH:mm:ss text and throws
                // FormatException when that also fails.
                return DateTime.ParseExact(dateTime, DATA_TIME_FORMAT, new CultureInfo("en"));
            }
		}
	}
}
