/*
 * Reads intake pressure as a 16-bit field at offset 2 of the characteristic 10 notification and
 * shows it as a whole number.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class IntakePressureSensor : Bases.AnalogInstrumentSensor<Characteristic10Definition>, Bases.IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.IntakePressure;

        /// <summary>
        /// The cache argument has no default here, unlike the temperature sensors, so callers must
        /// always pass one, even if it is null.
        /// </summary>
        public IntakePressureSensor(int sensorId, RawValueCache cache)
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
