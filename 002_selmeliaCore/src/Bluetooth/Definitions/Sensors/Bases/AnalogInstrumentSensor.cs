/*
 * Base for single-value sensors whose configuration is held as an AnalogSensorConfig. The
 * inherited SensorConfig property reads and writes that same property, so both views always refer
 * to one object.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model.Sensor;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public abstract class AnalogInstrumentSensor<TDefinition> : SingleValueSensor<TDefinition>, IAnalogInstrumentSensor
        where TDefinition : CharacteristicDefinition
    {
        protected AnalogInstrumentSensor(int? sensorId, RawValueCache cache) : base(sensorId, cache)
        {
        }


        public AnalogSensorConfig AnalogSensorConfig { get; set; }


        #region Sensor

        public override SensorConfig SensorConfig
        {
            get => AnalogSensorConfig;
            // The cast throws InvalidCastException when a non-null config of another type is
            // assigned; null passes through.
            set => AnalogSensorConfig = (AnalogSensorConfig)value;
        }

        #endregion
    }
}
