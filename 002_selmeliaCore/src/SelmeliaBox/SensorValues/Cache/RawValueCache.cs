/*
 * Keeps a bounded in-memory history of timestamped sensor values in a concurrent queue, with a
 * second queue of entries appended since the last drain. Values loaded from existing data go only
 * into the history, so a drain reports only what was appended afterwards, and queries return
 * time-sorted copies.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.SelmeliaBox.SensorValues.Cache
{
    public class RawValueCache
    {
        /// <summary>
        /// Append trims before it enqueues, so a cache holding 288000 entries grows to 288001 and
        /// stays there.
        /// </summary>
        private const int RawValueCacheSize = 288000;
        private readonly ConcurrentQueue<IValueEntry> _values;
        private ConcurrentQueue<IValueEntry> _newValues;


        /// <summary>
        /// Keeps only the first RawValueCacheSize existing entries, in enumeration order.
        /// </summary>
        private RawValueCache(IEnumerable<IValueEntry> existingValues)
        {
            _values = new ConcurrentQueue<IValueEntry>(existingValues.Take(RawValueCacheSize));
            _newValues = new ConcurrentQueue<IValueEntry>();
        }

        public static RawValueCache FromExisting(IEnumerable<IValueEntry> existingValues)
        {
            return new RawValueCache(existingValues);
        }

        public static RawValueCache Empty()
        {
            return new RawValueCache(new List<IValueEntry>());
        }

        public int Count => _values.Count;

        /// <summary>
        /// Repeats the most recently inserted value with the current time; does nothing when the
        /// cache is empty or that entry is not a single value.
        /// </summary>
        public void AppendLastValue()
        {
            var valueEntry = _values.LastOrDefault();

            if (valueEntry is ValueEntry<SingleValue>)
            {   
                Append(new SingleValue(valueEntry.RawValue));
            }
        }

        public void Clear()
        {
            // Only the history is emptied; entries still waiting to be drained are kept.
            while (_values.TryDequeue(out _)) { }
        }

        public void InsetAfterLastValue(int rawValue)
        {
            // Picks the latest timestamp rather than the last insertion, so an entry at time t
            // produces one at t + 10 ms.
            var valueEntry = _values.OrderByDescending(entry => entry.Time)
                .FirstOrDefault();

            if (valueEntry is ValueEntry<SingleValue>)
            {
                Append(new ValueEntry<SingleValue>(new SingleValue(rawValue), valueEntry.Time.Add(TimeSpan.FromMilliseconds(10))));
            }
        }

        public void Append(int rawValue)
        {
            Append(new SingleValue(rawValue));
        }

        public void Append<T>(T rawValue) where T : ISensorValue
        {
            Append(new ValueEntry<T>(rawValue));
        }

        private void Append<T>(ValueEntry<T> entry) where T : ISensorValue
        {
            while (_values.Count > RawValueCacheSize)
            {
                _values.TryDequeue(out _);
            }

            _values.Enqueue(entry);
            // Only the history is trimmed, so new entries stay queued until they are drained.
            _newValues.Enqueue(entry);
        }


        public List<IValueEntry> ValuesSince(DateTime? date)
        {
            var list = _values.ToList();
            if (date.HasValue)
            {
                // The lower bound is inclusive, and a null date returns the whole history.
                list = list.Where(v =>
                    {
                        var time = v.Time;
                        return date != null && time >= date;
                    })
                    .ToList();
            }
            return list.OrderBy(v => v.Time)
                .ToList();
        }

        public List<IValueEntry> GetAllValues()
        {
            return _values.ToList()
                .OrderBy(v => v.Time)
                .ToList();
        }

        /// <summary>
        /// Drains the new-value queue entry by entry. An append that lands while draining is either
        /// returned now or kept for the next call.
        /// </summary>
        internal List<IValueEntry> GetNewValuesAndMarkAsRead()
        {
            var newValues = new List<IValueEntry>();
            while (_newValues.TryDequeue(out var entry))
            {
                newValues.Add(entry);
            }
            return newValues;
        }
    }
}
