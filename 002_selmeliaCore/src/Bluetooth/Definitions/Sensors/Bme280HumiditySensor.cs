/*
 * Humidity sensor read from an unsigned 16-bit field of the characteristic value, shown in grey as
 * a whole number.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.Model;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class Bme280HumiditySensor : SingleValueSensor<Characteristic5Definition>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Humidity;
        public override Color Color => Color.Grey;
        public override Color MinCautionColor => Color.Grey;
        public override Color MaxCautionColor => Color.Grey;
        protected override string ValueFormatSpecifier { get; } = "N0";
        
        /// <summary>
        /// Passes null where sensors built with an id pass their id and value cache.
        /// </summary>
        public Bme280HumiditySensor() : base(null, null)
        {}
        
        /// <summary>
        /// Reads the unsigned field at byte offset 8, so no negative raw values arise; a null read
        /// gives no value.
        /// </summary>
        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = bytes.ReadUnsignedShort(8);
            return rawValue == null ? (int?) null : rawValue.Value;
        }
    }
}
