/*
 * Reads the first oil temperature as a 16-bit field at offset 2 of the characteristic 8
 * notification and shows it as a whole number. Readings are blue below the caution limit and red
 * above it.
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
    public class OilTemperature1Sensor : AnalogInstrumentSensor<Characteristic8Definition>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.OilTemperature;

        /// <summary>
        /// Uses a filter step of 30 with a 10 second delay, slower than the 1 second used by the
        /// high-temperature and lambda sensors.
        /// </summary>
        protected override int FilterMaxValueStep => 30;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(10);

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Blue;
        public override Color MaxCautionColor => Color.Red;

        public OilTemperature1Sensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }

        protected override string ValueFormatSpecifier => "N0";

        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = (int?)bytes.ReadShort(2);

            return rawValue;
        }
    }
}
