/*
 * Exposes a sensor reading as text together with a change event.
 */
using System;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface IDigitalSensor : ISensor
    {
        event EventHandler ValueChanged;

        string ValueText { get; }
    }
}
