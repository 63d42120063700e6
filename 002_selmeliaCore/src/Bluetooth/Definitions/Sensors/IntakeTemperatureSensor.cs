/*
 * Reads intake temperature as a 16-bit field at offset 8 of the characteristic 8 notification. The
 * oil and high-temperature sensors read the same characteristic at other offsets.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    /// <summary>
    /// Declares no filter or colour overrides, so whatever the base class provides applies.
    /// </summary>
    public class IntakeTemperatureSensor : Bases.AnalogInstrumentSensor<Characteristic8Definition>, Bases.IDigitalSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.IntakeTemperature;

        public IntakeTemperatureSensor(int sensorId, RawValueCache cache)
            : base(sensorId, cache)
        {
        }

        protected override string ValueFormatSpecifier => "N0";

        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = (int?)bytes.ReadShort(8);

            return rawValue;
        }
    }
}
