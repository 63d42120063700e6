/*
 * Pairs an integer raw reading with the UTC time at which the entry was constructed.
 */
using System;

namespace selmelia.Core.SelmeliaBox.SensorValues.Cache
{
    public class RawValueEntry
    {
        public RawValueEntry(int value)
        {
            RawValue = value;
            Time = DateTime.UtcNow;
        }

        public int RawValue { get; }

        public DateTime Time { get; }
    }
}
