/*
 * Shifts DateTime and TimeSpan values by one offset taken from a static ITimeZoneDateTimeProvider
 * shared by every caller. ToTimeZone adds the provider's GetTimeShift and FromTimeZone subtracts
 * it, so the two undo each other. Every method throws InvalidOperationException until
 * TimeZoneProvider has been assigned. The minimum value of each type passes through unshifted as
 * an unset marker.
 */
using System;
using System.Linq;

namespace cz.ZentaVia.Core
{
    public static class TimeZoneDateTimeConverter
    {
        /// <summary>
        /// Assigning this changes the shift for every later conversion in the process.
        /// </summary>
        public static ITimeZoneDateTimeProvider TimeZoneProvider { get; set; }
        /// <summary>
        /// Converts specified datetime to TimeZone
        /// TimeZoneProvider must be set first
        /// </summary>
        /// <exception cref="System.InvalidOperationException">TimeZoneProvider not set.</exception>
        public static DateTime ToTimeZone(DateTime dt)
        {
            if (TimeZoneProvider == null)
                throw new InvalidOperationException("TimeZoneProvider not set for TimeZoneDateTimeConverter, set the provider first");

            // MinValue marks an unset date and is returned unchanged. Shifting it in the negative
            // direction would throw ArgumentOutOfRangeException.
            if (dt <= DateTime.MinValue)
                return DateTime.MinValue;

            // Example: with a shift of +2 hours, 10:00 becomes 12:00, and FromTimeZone turns it
            // back into 10:00.
            return dt.Add(TimeZoneProvider.GetTimeShift);
        }

        /// <summary>
        /// Converts specified datetime from TimeZone to UTC
        /// TimeZoneProvider must be set first
        /// </summary>
        /// <exception cref="System.InvalidOperationException">TimeZoneProvider not set.</exception>
        public static DateTime FromTimeZone(DateTime dt)
        {
            if (TimeZoneProvider == null)
                throw new InvalidOperationException("TimeZoneProvider not set for TimeZoneDateTimeConverter, set the provider first");

            if (dt <= DateTime.MinValue)
                return DateTime.MinValue;

            return dt.Subtract(TimeZoneProvider.GetTimeShift);
        }
        public static TimeSpan ToTimeZone(TimeSpan ts)
        {
            if (TimeZoneProvider == null)
                throw new InvalidOperationException("TimeZoneProvider not set for TimeZoneDateTimeConverter, set the provider first");

            // TimeSpan.MinValue plays the same unset-marker role here as DateTime.MinValue does
            // for dates.
            if (ts <= TimeSpan.MinValue)
                return TimeSpan.MinValue;

            return ts.Add(TimeZoneProvider.GetTimeShift);
        }

        public static TimeSpan FromTimeZone(TimeSpan ts)
        {
            if (TimeZoneProvider == null)
                throw new InvalidOperationException("TimeZoneProvider not set for TimeZoneDateTimeConverter, set the provider first");

            if (ts <= TimeSpan.MinValue)
                return TimeSpan.MinValue;

            return ts.Subtract(TimeZoneProvider.GetTimeShift);
        }
    }
}
