/*
 * Coolant pressure sensor read from an unsigned 16-bit field of the characteristic value and shown
 * as a whole number. It overrides no colors and no filter settings, so the base class values
 * apply.
 */
using System;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    [Obsolete("Can be removed!")]
    public class CoolantPressureSensor : AnalogInstrumentSensor<Characteristic8Definition>, IDigitalSensor, IBarSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.CoolantPressure;

        /// <summary>
        /// The sensor id is required; the cache is optional and defaults to null.
        /// </summary>
        public CoolantPressureSensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }

        protected override string ValueFormatSpecifier => "N0";

        /// <summary>
        /// Unsigned read at byte offset 4, so no negative raw values arise; a null read gives no
        /// value.
        /// </summary>
        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = bytes.ReadUnsignedShort(4);
            return rawValue == null ? (int?) null : rawValue.Value;
        }
    }
}
