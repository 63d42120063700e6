/*
 * Reads a temperature as a 16-bit field at offset 10 of the characteristic 5 notification and
 * shows it as a whole number. It goes through the single-value base class instead of the filtered
 * analog instrument base.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.Model;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class NrfTemperatureSensor : SingleValueSensor<Characteristic5Definition>, IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.NrfTemperature;

        protected override string ValueFormatSpecifier { get; } = "N0";

        /// <summary>
        /// Normal and both caution colours are grey, so crossing a limit does not change how the
        /// value is coloured.
        /// </summary>
        public override Color Color => Color.Grey;
        public override Color MinCautionColor => Color.Grey;
        public override Color MaxCautionColor => Color.Grey;

        public NrfTemperatureSensor()
            : base(null, null)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = (int?)bytes.ReadShort(10);

            return rawValue;
        }
    }
}
