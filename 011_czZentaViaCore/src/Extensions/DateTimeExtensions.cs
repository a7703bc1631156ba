/*
 * Extension methods on DateTime for age in whole years and Unix seconds. They also round-trip
 * values to the UI time zone through TimeZoneDateTimeConverter, give string forms of those values,
 * and find the matching weekday a year back.
 */
using System;

namespace cz.ZentaVia.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static int ComputeAge(this DateTime d, DateTime referenceDate)
        {
            // Example: a year difference of 24, a birthday in month 5 day 10 and a reference in
            // month 5 day 9 give 23.
            var age = referenceDate.Year - d.Year;
            // Comparing month and day tells whether the birthday has passed yet.
            return (d.Month > referenceDate.Month || (d.Month == referenceDate.Month && d.Day > referenceDate.Day)) ? age - 1 : age;
        }

        public static int ToUnixTimestamp(this DateTime dt)
        {
            // ToUniversalTime treats a Kind of Unspecified as local time; the int cast drops
            // fractional seconds.
            return (int) dt.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static DateTime ToUITimeZone(this DateTime dt)
        {
            return TimeZoneDateTimeConverter.ToTimeZone(dt);
        }

        public static DateTime FromUITimeZone(this DateTime dt)
        {
            return TimeZoneDateTimeConverter.FromTimeZone(dt);
        }

        public static String ToUITimeZoneString(this DateTime dt)
        {
            return dt.ToUITimeZone().ToString();
        }

        public static String ToUITimeZoneString(this DateTime dt, string format)
        {
            return dt.ToUITimeZone().ToString(format);
        }

        public static String ToUITimeZoneLongDateString(this DateTime dt, string format)
        {
            return dt.ToUITimeZone().ToLongDateString();
        }

        public static String ToUITimeZoneLongTimeString(this DateTime dt, string format)
        {
            return dt.ToUITimeZone().ToLongTimeString();
        }
        
        public static String ToUITimeZoneShortDateString(this DateTime dt, string format)
        {
            return dt.ToUITimeZone().ToShortDateString();
        }
        
        public static String ToUITimeZoneShortTimeString(this DateTime dt, string format)
        {
            return dt.ToUITimeZone().ToShortTimeString();
        }

        public static DateTime LastYearSameDOW(this DateTime date)
        {
            var lastYear = date.AddYears(-1);
            // Example: a Wednesday whose date a year back is a Friday gives -2, raised to 5, so
            // the result is the Wednesday 5 days later; the result is always 0 to 6 days after the
            // date a year back.
            var dowDifference = date.DayOfWeek - lastYear.DayOfWeek;

            if (dowDifference < 0)
            {
                dowDifference += 7;
            }

            return lastYear.AddDays(dowDifference);
        }
    }
}
