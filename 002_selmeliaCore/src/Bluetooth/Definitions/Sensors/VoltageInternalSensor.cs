/*
 * Internal voltage sensor that shares Characteristic6Definition with the external one but decodes
 * it with ReadUnsignedShort(). Its config is held in the base SensorConfig property. Since the
 * constructor passes no cache, the cache is resolved from SensorConfig.DataSensor on first use.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.Model;
using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class VoltageInternalSensor : SingleValueSensor<Characteristic6Definition>, IDigitalSensor
    {


        #region IBasicSensor

        public override selmelia.Contracts.Enums.SensorTypeOption SensorType => selmelia.Contracts.Enums.SensorTypeOption.Voltage;

        #endregion

        #region Sensor

        public override Color Color => Color.Green;

        public override Color MinCautionColor => Color.Red;

        public override Color MaxCautionColor => Color.Red;

        #endregion

        public VoltageInternalSensor() : base(null)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            return bytes.ReadUnsignedShort();
        }
    }
}
