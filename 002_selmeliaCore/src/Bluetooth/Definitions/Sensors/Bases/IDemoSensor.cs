/*
 * Lets a sensor's value updates be started and stopped on demand.
 */
namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface IDemoSensor
    {
        void StartSensorUpdates();

        void StopSensorUpdates();
    }
}
