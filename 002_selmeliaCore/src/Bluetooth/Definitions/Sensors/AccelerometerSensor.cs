/*
 * Decodes a three-axis acceleration from the characteristic value and formats it for display with
 * the current unit.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class AccelerometerSensor : ValueSensor<Characteristic9Definition, VectorValue>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Acceleration;

        public AccelerometerSensor() : base(null, null)
        {
        }

        public string ValueText => Text();

        /// <summary>
        /// Reads signed 16-bit X, Y and Z at byte offsets 6, 8 and 10. If any of the three reads is
        /// null, the result is null and no partial vector is built.
        /// </summary>
        protected override VectorValue ReadValue(byte[] value)
        {
            var xValue = value.ReadShort(6);
            var yValue = value.ReadShort(8);
            var zValue = value.ReadShort(10);

            if (xValue != null && yValue != null && zValue != null)
            {
                return new VectorValue(xValue.Value, yValue.Value, zValue.Value, this.SensorConfig);
            }

            return null;
        }

        /// <summary>
        /// Shows each axis with one decimal, e.g. (0.5|-9.8|1.0) followed by the unit text; with no
        /// value it shows a dash and the unit.
        /// </summary>
        private string Text()
        {
            var unit = SensorType.UnitText(Settings.Unit);

            return Value != null ? $"({Value.X:N1}|{Value.Y:N1}|{Value.Z:N1}) {unit}" : ("- " + unit);
        }
    }
}
