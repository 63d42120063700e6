/*
 * Holds one time-stamped reading with a required raw integer and two optional ones.
 */
using System;

namespace selmelia.Core.SelmeliaBox.SensorValues.Cache
{
    public interface IValueEntry
    {
        DateTime Time { get; }
        int RawValue { get; }
        int? RawValue2 { get; }
        int? RawValue3 { get; }
    }
}
