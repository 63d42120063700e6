/*
 * Decodes a three-axis magnetometer reading from three 16-bit fields at offsets 12, 14 and 16 of
 * the characteristic 9 notification. The gyro reads the same characteristic at offsets 0 to 4.
 * Each axis is formatted with one decimal.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Helpers;
using selmelia.Core.Extensions;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class MagnetometerSensor : ValueSensor<Characteristic9Definition, VectorValue>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Magnetometer;

        /// <summary>
        /// Built without a sensor id or a cache, so both base arguments are null.
        /// </summary>
        public MagnetometerSensor()
            : base(null, null)
        {
        }

        public string ValueText => Text();

        protected override VectorValue? ReadValue(byte[] value)
        {
            var x = value.ReadShort(12);
            var y = value.ReadShort(14);
            var z = value.ReadShort(16);

            // A missing axis discards the whole vector, so no partial reading reaches VectorValue.
            if (x != null && y != null && z != null)
            {
                return new VectorValue(x.Value, y.Value, z.Value, SensorConfig);
            }

            return null;
        }

        private string Text()
        {
            var unitText = SensorType.UnitText(Settings.Unit);

            if (Value != null)
            {
                return $"({Value.X:N1}|{Value.Y:N1}|{Value.Z:N1}) {unitText}";
            }

            return $"- {unitText}";
        }
    }
}
