/*
 * Reads a high-temperature value as a 16-bit field at offset 14 of the characteristic 8
 * notification. It hands the value to the analog instrument base class, which uses the filter,
 * colour and format settings declared here.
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
    public class HighTemperature1Sensor : AnalogInstrumentSensor<Characteristic8Definition>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.HighTemperature;

        /// <summary>
        /// Uses a filter step of 30 and a 1 second delay, the same as the second high-temperature
        /// sensor. The oil temperature sensors use a step of 30 with 10 seconds.
        /// </summary>
        protected override int FilterMaxValueStep => 30;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(1);
        protected override string ValueFormatSpecifier { get; } = "N0";

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Blue;
        public override Color MaxCautionColor => Color.Red;

        public HighTemperature1Sensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = (int?)bytes.ReadShort(14);

            return rawValue;
        }
    }
}
