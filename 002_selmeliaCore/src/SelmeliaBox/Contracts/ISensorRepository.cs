/*
 * Turns Bluetooth or stored sensor records into sensor objects for a vehicle, and creates sensor
 * entities whose sensor id may be null.
 */
using System.Threading.Tasks;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Data.Entities;

namespace selmelia.Core.SelmeliaBox.Contracts
{
    public interface ISensorRepository
    {
        Task<ISensor> GetOrCreateSensor(BluetoothSensor bluetoothSensor, Vehicle vehicle);

        Task<ISensor> GetSensor(Sensor dataSensor, Vehicle dataVehicle);

        Task<Sensor> CreateDataSensor(Vehicle dataVehicle, int? sensorId, SensorTypeOption sensorType);
    }
}
