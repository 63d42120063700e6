/*
 * Specializes the lambda sensor base for the second analog lambda input, setting only its sensor
 * type and raw-value position.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class Lambda2Sensor : LambdaSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Lambda2Analog;

        public Lambda2Sensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }

        /// <summary>
        /// Lambda1Sensor overrides this with 4, so this value alone tells the two lambda readings
        /// apart.
        /// </summary>
        protected override int RawValuePosition => 7;
    }
}
