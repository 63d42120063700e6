/*
 * Marks a sensor whose current reading can be flagged as caution.
 */
namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface ICautionSensor : ISensor
    {
        bool IsCaution { get; }
    }
}
