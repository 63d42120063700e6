/*
 * Reads the second high-temperature value as a 16-bit field at offset 16 of the characteristic 8
 * notification. Its filter, colour and format settings are identical to those of the first
 * high-temperature sensor.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using System;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class HighTemperature2Sensor : AnalogInstrumentSensor<Characteristic8Definition>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.HighTemperature2;

        protected override int FilterMaxValueStep => 30;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(1);
        protected override string ValueFormatSpecifier { get; } = "N0";

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Blue;
        public override Color MaxCautionColor => Color.Red;

        public HighTemperature2Sensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            // Offset 16 starts right after the two bytes at 14 used by HighTemperature1Sensor, so
            // the two fields do not overlap. A missing field passes through as null.
            var rawValue = (int?)bytes.ReadShort(16);

            return rawValue;
        }
    }
}
