/*
 * Second component temperature sensor, decoded from a signed 16-bit field of the characteristic
 * value. It uses green for normal values, blue for low caution and red for high caution, and shows
 * whole numbers.
 */
using System;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class ComponentTemperature2Sensor : AnalogInstrumentSensor<Characteristic8Definition>, IDigitalSensor,
        IDiagramSensor, ICautionSensor, IBarSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.ComponentTemperature2;
        /// <summary>
        /// Filter settings for the base class: a maximum value step of 30 and a delay of one
        /// second.
        /// </summary>
        protected override int FilterMaxValueStep => 30;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(1);
        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Blue;
        public override Color MaxCautionColor => Color.Red;
        protected override string ValueFormatSpecifier { get; } = "N0";
        
        /// <summary>
        /// The sensor id is required; the cache is optional and defaults to null.
        /// </summary>
        public ComponentTemperature2Sensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }

        /// <summary>
        /// Signed read at byte offset 12, so raw values can be negative; a null read gives no
        /// value.
        /// </summary>
        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = bytes.ReadShort(12);
            return rawValue == null ? (int?) null : rawValue.Value;
        }
    }
}
