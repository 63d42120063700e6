/*
 * External voltage sensor on Characteristic6Definition with no sensor id. It decodes a short at
 * offset 2 of the payload and converts it through its analog config. It keeps the default filter,
 * which parks out-of-range readings for one second.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class VoltageExternalSensor : AnalogInstrumentSensor<Characteristic6Definition>, IDigitalSensor, IBarSensor
    {
        public VoltageExternalSensor(RawValueCache cache) : base(null, cache)
        {
        }

        #region IBasicSensor

        public override selmelia.Contracts.Enums.SensorTypeOption SensorType => selmelia.Contracts.Enums.SensorTypeOption.VoltageExternal;

        #endregion

        #region Sensor

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Red;
        public override Color MaxCautionColor => Color.Red;

        #endregion

        protected override int? ReadRawValue(byte[] bytes)
        {
            // The internal voltage sensor decodes the same characteristic with ReadUnsignedShort()
            // instead.
            return bytes.ReadShort(2);
        }

        public override string ToString()
        {
            return $"[VoltageExternalSensor ({RawValue} -> {Value} V)]";
        }
    }
}
