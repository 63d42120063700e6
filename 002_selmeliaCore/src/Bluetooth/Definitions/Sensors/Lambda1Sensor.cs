/*
 * Specializes the lambda sensor base for the first analog lambda input, setting only its sensor
 * type and raw-value position.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class Lambda1Sensor : LambdaSensor
    {
        public override SensorTypeOption SensorType => SensorTypeOption.Lambda1Analog;

        public Lambda1Sensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }

        /// <summary>
        /// Lambda2Sensor overrides this with 7, so this value alone tells the two lambda readings
        /// apart.
        /// </summary>
        protected override int RawValuePosition => 4;
    }
}
