/*
 * Interfaces for a DateTime span, optionally with a capacity, plus a settable serializable bucket;
 * nothing checks that From precedes To or that Capacity is non-negative.
 */
using System;

namespace cz.ZentaVia.Core
{
    public interface IRange<T>
    {
        T From { get; }
        T To { get; }
    }

    public interface ITimeRange : IRange<DateTime>
    {
    }

    public interface ITimeRangeCapacity : ITimeRange
    {
        int Capacity { get; }
    }

    [Serializable]
    public class TimeRangeCapacityBucket : ITimeRangeCapacity
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int Capacity { get; set; }
    }
}
