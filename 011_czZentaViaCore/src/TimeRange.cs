/*
 * Value type for a DateTime interval, with overlap and equality tests against any ITimeRange and
 * conversion of both ends to and from the UI time zone.
 */
using cz.ZentaVia.Core.Extensions;
using System;
using System.Linq;

namespace cz.ZentaVia.Core
{
    [Serializable]
    public struct TimeRange : ITimeRange, IRange<DateTime>
    {
        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public TimeRange(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        /// <summary>
        /// Ranges are treated as half-open, so touching ends do not overlap: 8:00–10:00 against
        /// 10:00–12:00 gives false, while 8:00–10:00 against 9:00–11:00 gives true.
        /// </summary>
        public static bool Overlapping(ITimeRange a, ITimeRange b)
        {
            if (b.To <= a.From)
                return false;

            if (b.From >= a.To)
                return false;

            return true;
        }

        /// <summary>
        /// Compares only endpoints, so a TimeRange equals any other ITimeRange with the same From
        /// and To.
        /// </summary>
        public static bool Equals(ITimeRange a, ITimeRange b)
        {
            return b.From == a.From && b.To == a.To;
        }

        public override bool Equals(object obj)
        {
            if ((obj is ITimeRange))
                return Equals(this, (ITimeRange)obj);
            return false;
        }
        public bool Overlapping(ITimeRange b)
        {
            return Overlapping(this, b);
        }
        public override int GetHashCode()
        {
            // Swapping From and To gives the same hash because XOR is symmetric, but Equals still
            // tells the two apart.
            return From.GetHashCode() ^ To.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("TimeRange ({0} - {1})", From, To);
        }

        /// <summary>
        /// A default TimeRange has both ends at DateTime.MinValue and reports false. Setting either
        /// end later makes it true.
        /// </summary>
        public bool HasValue
        {
            get
            {
                if (From > DateTime.MinValue) return true;
                if (To > DateTime.MinValue) return true;
                return false;
            }
        }
        public TimeRange ToUITimeZone()
        {
            // Each endpoint goes through the DateTime extension of the same name, and a new value
            // is returned while this one stays unchanged.
            return new TimeRange()
            {
                From = this.From.ToUITimeZone(),
                To = this.To.ToUITimeZone()
            };
        }
        public TimeRange FromUITimeZone()
        {
            return new TimeRange()
            {
                From = this.From.FromUITimeZone(),
                To = this.To.FromUITimeZone()
            };
        }
    }
}
