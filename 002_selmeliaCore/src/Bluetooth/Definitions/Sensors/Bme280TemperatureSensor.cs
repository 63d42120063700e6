/*
 * Temperature sensor read from a signed 16-bit field of the characteristic value, shown in grey as
 * a whole number. Unlike the humidity and pressure sensors on the same characteristic, it takes a
 * value cache.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class Bme280TemperatureSensor : SingleValueSensor<Characteristic5Definition>, IDigitalSensor, IDiagramSensor, ICautionSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Temperature;

        public override Color Color => Color.Grey;
        public override Color MinCautionColor => Color.Grey;
        public override Color MaxCautionColor => Color.Grey;
        protected override string ValueFormatSpecifier { get; } = "N0";
        
        /// <summary>
        /// No sensor id is passed; only the cache reaches the base class.
        /// </summary>
        public Bme280TemperatureSensor(RawValueCache cache) : base(null, cache)
        {}
        
        /// <summary>
        /// Signed read at byte offset 6, so negative temperatures survive; a null read gives no
        /// value.
        /// </summary>
        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = bytes.ReadShort(6);
            return rawValue == null ? (int?) null : rawValue.Value;
        }
    }
}
