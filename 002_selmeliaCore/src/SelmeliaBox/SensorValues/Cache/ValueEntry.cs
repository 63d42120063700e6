/*
 * Wraps a typed sensor value with a timestamp, which defaults to the current UTC time, and exposes
 * the value's up to three raw readings through IValueEntry.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using System;

namespace selmelia.Core.SelmeliaBox.SensorValues.Cache
{
    public class ValueEntry<T> : IValueEntry where T : ISensorValue
    {
        public ValueEntry(T value, DateTime? time = null)
        {
            Value = value;
            Time = time ?? DateTime.UtcNow;
        }

        public T Value { get; }

        public DateTime Time { get; }

        public int RawValue => Value.RawValue;

        public int? RawValue2 => Value.RawValue2;

        public int? RawValue3 => Value.RawValue3;
    }
}
