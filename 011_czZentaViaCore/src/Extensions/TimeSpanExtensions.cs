/*
 * Shifts TimeSpan values into and out of the UI time zone by delegating to
 * TimeZoneDateTimeConverter, with string forms that convert first and then format.
 */
using System;

namespace cz.ZentaVia.Core.Extensions
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan ToUITimeZone(this TimeSpan dt)
        {
            return TimeZoneDateTimeConverter.ToTimeZone(dt);
        }

        public static TimeSpan FromUITimeZone(this TimeSpan dt)
        {
            return TimeZoneDateTimeConverter.FromTimeZone(dt);
        }

        public static String ToUITimeZoneString(this TimeSpan dt)
        {
            return dt.ToUITimeZone().ToString();
        }

        public static String ToUITimeZoneString(this TimeSpan dt, string format)
        {
            return dt.ToUITimeZone().ToString(format);
        }
    }
}
