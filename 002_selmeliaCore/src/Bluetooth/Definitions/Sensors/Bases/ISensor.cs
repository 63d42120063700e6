/*
 * Declares the common shape of every sensor: key, ids, sort order, connection state,
 * configuration, type, category and characteristic definition. A Bluetooth characteristic is
 * attached through RegisterCharacteristic, SensorConfigUpdated follows a configuration change and
 * ResetSensor clears the sensor. SensorId is nullable, so a sensor can exist before it has an id.
 */
using selmelia.Contracts.Enums;
using selmelia.Contracts.Models;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Model.Sensor;
using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface ISensor
    {
        SensorKey SensorKey { get; }

        int? SensorId { get; }

        int SortId { get; }

        bool IsConnected { get; }

        SensorConfig SensorConfig { get; set; }

        void SensorConfigUpdated();

        SensorTypeOption SensorType { get; }
        CategorySensorTypeOption Category { get; }
        CharacteristicDefinition CharacteristicDefinition { get; }

        void RegisterCharacteristic(ICharacteristic characteristic);

        void ResetSensor();
    }
}
