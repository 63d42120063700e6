/*
 * Decodes a three-axis gyro reading from three 16-bit fields at offsets 0, 2 and 4 of the
 * characteristic 9 notification into a VectorValue built with the sensor's config. It formats the
 * vector for display with one decimal per axis.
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
    public class GyroSensor : ValueSensor<Characteristic9Definition, VectorValue>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Gyro;

        /// <summary>
        /// Passes null for both base arguments, unlike the sensors that are built with a sensor id
        /// and a cache.
        /// </summary>
        public GyroSensor()
            : base(null, null)
        {
        }

        public string ValueText => Text();

        protected override VectorValue? ReadValue(byte[] value)
        {
            var x = value.ReadShort(0);
            var y = value.ReadShort(2);
            var z = value.ReadShort(4);

            // If any axis is missing, the whole reading is discarded instead of being built from
            // partial axes.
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
