/*
 * Base for lambda sensors, each of which picks a byte position in the characteristic 6
 * notification. A reading counts only when a marker byte two positions after the value equals 4.
 * The unsigned 16-bit raw value is then mapped through a fourth-degree polynomial and shown with
 * two decimals.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using MvvmCross.Logging;
using System;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public abstract class LambdaSensor : AnalogInstrumentSensor<Characteristic6Definition>, IDigitalSensor
    {
        protected abstract int RawValuePosition { get; }

        protected override int FilterMaxValueStep => 30;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(1);
        protected override string ValueFormatSpecifier { get; } = "N2";

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Blue;
        public override Color MaxCautionColor => Color.Red;

        public LambdaSensor(int sensorId, RawValueCache cache)
            : base(sensorId, cache)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            // For example, with RawValuePosition 0 the marker is byte 2. Any other marker value,
            // or a missing byte, makes the reading null.
            if (!Equals(bytes.ReadByte(RawValuePosition+2), (byte)4))
            {
                return null;
            }

            var rawValue = (int?)bytes.ReadUnsignedShort(RawValuePosition);

            if (rawValue != null)
            {
                App.Log.Trace($"{SensorType}: Raw value is {rawValue.Value}");
            }

            return rawValue;
        }

        protected override double RawValueToValue(int rawValue)
        {
            // Dividing by 1000 scales the raw value. Raw 1000 gives lambda 1.0, and 0.3225 -
            // 0.9776 + 1.0859 - 0.2393 + 0.5954 = 0.7869.
            var lambda = rawValue / 1000d;
            var value = 0.3225 * Math.Pow(lambda, 4) - 0.9776 * Math.Pow(lambda, 3) + 1.0859 * Math.Pow(lambda, 2) - 0.2393 * lambda + 0.5954;

            App.Log.Trace($"{SensorType}: Value is {value}");
            return value;
        }
    }
}
