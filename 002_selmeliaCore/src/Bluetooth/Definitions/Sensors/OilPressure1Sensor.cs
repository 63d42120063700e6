/*
 * Specializes the oil pressure sensor base for the first analog oil pressure input, setting only
 * its raw-value position and sensor type.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class OilPressure1Sensor : OilPressureSensor
    {
        /// <summary>
        /// OilPressure2Sensor overrides this with 18, so this value alone tells the two pressure
        /// readings apart.
        /// </summary>
        protected override int RawValuePosition => 0;

        public override SensorTypeOption SensorType => SensorTypeOption.OilPressure1Analog;

        public OilPressure1Sensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }
    }
}
