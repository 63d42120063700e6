/*
 * Describes a sensor listed in an id characteristic: its type, its availability and its start
 * position there.
 */
using selmelia.Contracts.Enums;

namespace selmelia.Core.Model.Sensor
{
    public interface IIdValueSensor
    {
        SensorTypeOption SensorType { get; set; }
        bool IsAvailable { get; set; }
        int StartPositionInCharacteristic { get; set; }
    }
}
