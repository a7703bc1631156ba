/*
 * Static helpers for the current UI-zone time, the earlier or later of two DateTimes, and
 * conversion from Unix seconds.
 */
using System;

namespace cz.ZentaVia.Core.Extensions
{
    public static class DateTimeExt
    {
        public static DateTime NowUITimeZone()
        {
            return TimeZoneDateTimeConverter.ToTimeZone(DateTime.Now);
        }

        public static DateTime TodayUITimeZone()
        {
            // The date is taken after conversion, so the day is the UI zone's day, not the
            // machine's.
            return TimeZoneDateTimeConverter.ToTimeZone(DateTime.Now).Date;
        }

        public static DateTime Min(DateTime a, DateTime b)
        {
            if (a < b)
            {
                return a;
            }

            return b;
        }

        public static DateTime Max(DateTime a, DateTime b)
        {
            if (a > b)
            {
                return a;
            }

            return b;
        }
        
        public static DateTime FromUnixTimestamp(int value)
        {
            // The epoch has Kind Unspecified, which ToLocalTime treats as UTC, so the seconds are
            // counted from UTC midnight.
            DateTime utcMinDate = new DateTime(1970, 1, 1);
            utcMinDate = utcMinDate.AddSeconds(value);
            return utcMinDate.ToLocalTime();
        }
    }
}
