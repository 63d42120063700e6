/*
 * Reads the second oil temperature as a 16-bit field at offset 20 of the characteristic 8
 * notification. Its filter, colour and format settings are the same as those of the first oil
 * temperature sensor.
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
    public class OilTemperature2Sensor : AnalogInstrumentSensor<Characteristic8Definition>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.OilTemperature2;

        protected override int FilterMaxValueStep => 30;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(10);

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Blue;
        public override Color MaxCautionColor => Color.Red;

        public OilTemperature2Sensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }

        protected override string ValueFormatSpecifier => "N0";

        protected override int? ReadRawValue(byte[] bytes)
        {
            // Offset 20 is the furthest of the fixed characteristic 8 offsets read here; the other
            // sensors use 2, 8, 14 and 16.
            var rawValue = (int?)bytes.ReadShort(20);

            return rawValue;
        }
    }
}
