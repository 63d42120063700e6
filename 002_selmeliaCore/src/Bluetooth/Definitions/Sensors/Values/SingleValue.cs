namespace selmelia.Core.Bluetooth.Definitions.Sensors.Values
{
    /// <summary>
    /// A single sensor value (only one "channel")
    /// </summary>
    public class SingleValue : ISensorValue
    {
        public int Value { get; set; }

        public SingleValue(int value)
        {
            Value = value;
        }

        public int RawValue => Value;

        /// <summary>
        /// Only one channel, so the second and third raw values are never set and stay null.
        /// </summary>
        public int? RawValue2 { get; }

        public int? RawValue3 { get; }
    }
}
