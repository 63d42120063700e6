/*
 * Adds a gauge configuration, a nullable value and a change event to a sensor that can signal
 * caution.
 */
using System;
using selmelia.Core.Model.Sensor;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface IAnalogInstrumentSensor : ICautionSensor
    {
        AnalogSensorConfig AnalogSensorConfig { get; set; }

        event EventHandler ValueChanged;

        double? Value { get; }
    }
}
