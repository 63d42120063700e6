/*
 * Specializes the oil pressure sensor base for the second analog oil pressure input, setting only
 * its raw-value position and sensor type.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class OilPressure2Sensor : OilPressureSensor
    {
        /// <summary>
        /// OilPressure1Sensor overrides this with 0, so this value alone tells the two pressure
        /// readings apart.
        /// </summary>
        protected override int RawValuePosition => 18;

        public override SensorTypeOption SensorType => SensorTypeOption.OilPressure2Analog;

        public OilPressure2Sensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }
    }
}
