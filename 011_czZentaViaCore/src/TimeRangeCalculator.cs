/*
 * Measures how time ranges overlap. BuildTimeBuckets cuts the covered span at every distinct From
 * and To. ComputeMaxCapacityBuckets adds each range's capacity to the buckets it overlaps, and
 * FindMaxCapacityBucket picks the busiest bucket. GetMaxRequiredSlots and AlignToSlots sort ranges
 * by start time and greedily place each one into the first slot whose last range has ended. Ranges
 * that only touch may share a slot.
 */
using cz.ZentaVia.Core.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;

namespace cz.ZentaVia.Core
{
    public static class TimeRangeCalculator
    {
        /// <summary>
        /// N distinct boundary times give N-1 adjacent buckets. If every range starts and ends at
        /// the same instant, there is one time and so no buckets.
        /// </summary>
        static TimeRangeCapacityBucket[] BuildTimeBuckets(IEnumerable<ITimeRangeCapacity> data)
        {
            List<DateTime> dates = new List<DateTime>();
            foreach (var d in data)
            {
                dates.Add(d.From);
                dates.Add(d.To);
            }

            var distinctTimes = dates
                .OrderBy(it => it)
                .Distinct()
                .ToArray();

            var buckets = new TimeRangeCapacityBucket[distinctTimes.Length - 1];
            for (int i = 0; i < buckets.Length; i++)
                buckets[i] = new TimeRangeCapacityBucket() { From = distinctTimes[i], To = distinctTimes[i + 1], Capacity = 0 };


            return buckets;
        }

        /// <summary>
        /// data is enumerated several times, so it must yield the same items on each pass.
        /// </summary>
        public static TimeRangeCapacityBucket[] ComputeMaxCapacityBuckets(IEnumerable<ITimeRangeCapacity> data)
        {
            if (data == null || data.Count() <= 0)
                return null;
            
            var buckets = BuildTimeBuckets(data);
            
            foreach (var item in data)
            {
                
                for(int i=0;i<buckets.Length;i++)
                {
                    
                    // A bucket overlaps an item when bucket.From < item.To and bucket.To >
                    // item.From, so touching ends do not count. Ranges 8-10 with capacity 2 and
                    // 9-11 with capacity 3 give buckets 8-9=2, 9-10=5 and 10-11=3.
                    if(!(buckets[i].From >= item.To || buckets[i].To <= item.From))
                        buckets[i].Capacity += item.Capacity;
                }
            }
            
            return buckets;
        }
        
        public static TimeRangeCapacityBucket ComputeMaxCapacity(IEnumerable<ITimeRangeCapacity> data)
        {
            if(data == null)
                return null;
                
            // For empty data, ComputeMaxCapacityBuckets returns null, and that null is passed to
            // FindMaxCapacityBucket's IsNullOrEmpty check.
            return FindMaxCapacityBucket(ComputeMaxCapacityBuckets(data));
        }
        
        public static TimeRangeCapacityBucket FindMaxCapacityBucket(TimeRangeCapacityBucket[] buckets)
        {
            if(buckets.IsNullOrEmpty())
                return null;

            int max = buckets[0].Capacity;
            int iMax = 0;
            for(int i=1;i<buckets.Length;i++)
            {
                // Because the comparison is >=, ties go to the later bucket, so capacities 5,3,5
                // select index 2.
                if(buckets[i].Capacity >= max)
                {
                    max = buckets[i].Capacity;
                    iMax = i;
                }
            }

            return buckets[iMax];
        }
        
        public static int GetMaxRequiredSlots(IEnumerable<ITimeRange> data)
        {
            if(data == null || data.Count() <= 0)
                return 0;
            
            // Ties on From put the longer range first. Each entry in slots holds the end time of
            // the last range placed in that slot.
            var queue = new Queue<ITimeRange>(data.OrderBy(x => x.From).ThenByDescending(x => x.To));
            List<DateTime> slots = new List<DateTime>();

            ITimeRange e = queue.Dequeue();
            slots.Add(e.To);

            while(queue.Count > 0)
            {
                e = queue.Dequeue();
                bool found = false;
                for(int i=0;i< slots.Count; i++)
                {
                    // Ranges are reused greedily: 8-10, 9-11 and 10-12 give 2 slots, because 10-12
                    // can follow 8-10 but 9-11 cannot.
                    if(slots[i] <= e.From)
                    {
                        
                        slots[i] = e.To;
                        found = true;
                        break;
                    }
                }
                
                if(found == false)
                {
                    slots.Add(e.To);
                }
            }
            
            return (slots.Count);
        }
        
        
        
        public static List<List<T>> AlignToSlots< T> (IEnumerable<T> data) where T : ITimeRange
        {
            if(data == null || data.Count() <= 0)
                return null;

            var queue = new Queue<T>(data.OrderBy(x => x.From).ThenByDescending(x => x.To));
            var list = new List<List<T>>();

            T curr = queue.Dequeue();
            var slot = new List<T>();
            slot.Add(curr);
            list.Add(slot);

            while(queue.Count > 0)
            {
                curr = queue.Dequeue();
                bool found = false;
                
                for(int i=0;i< list.Count; i++)
                {
                    // Ranges in one slot do not overlap and arrive in start order, so the last
                    // element has the latest end.
                    var last = list[i][list[i].Count -1];
                    if(last.To <= curr.From)
                    {
                        
                        list[i].Add(curr);
                        found = true;
                        break;
                    }
                }
                
                if(found == false)
                {
                    slot = new List<T>();
                    slot.Add(curr);
                    list.Add(slot);
                }
            }
            
            return list;
        }
    }
}
