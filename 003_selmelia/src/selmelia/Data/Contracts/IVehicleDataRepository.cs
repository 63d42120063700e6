/*
 * Declares data access for vehicles, sensor configs, sensors, boxes and sensor values, grouped by
 * entity; most members are asynchronous, while a few removal methods are synchronous.
 */
namespace selmelia.Data.Contracts
{
    using selmelia.Contracts.Enums;
    using selmelia.Data.Entities;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IVehicleDataRepository
    {
        Task InitDataIfNeeded();

        // Vehicles
        Task<List<Vehicle>> ListVehiclesAsync(bool includeDemoEntries = false);
        Task<List<Vehicle>> ListVehiclesWithRelationsAsync();
        Task<Vehicle> GetVehicleAsync(int id);
        Task<Vehicle> GetDemoVehicleAsync();
        Task AddVehicleAsync(Vehicle vehicle);
        /// <summary>
        /// Synchronous and void, like RemoveSensors and CleanupAllVehiclesExceptDemoVehicle, so
        /// callers cannot await these removals.
        /// </summary>
        void RemoveVehicle(Vehicle vehicle);
        void CleanupAllVehiclesExceptDemoVehicle();

        // SensorConfigs
        Task<IList<SensorConfig>> ListSensorConfigsAsync();
        Task<SensorConfig> GetSensorConfigBySensorTypeAsync(SensorTypeOption sensorType);

        // Sensors
        Task<Sensor> GetSensorAsync(int id);
        /// <summary>
        /// Receives the owning vehicle and the sensor config along with the sensor, and returns a
        /// Sensor.
        /// </summary>
        Task<Sensor> AddSensorAsync(Vehicle vehicle, Sensor sensor, 
            SensorConfig sensorConfig);
        Task RemoveSensorAsync(int id);
        void RemoveSensors(List<Sensor> sensors);

        // Boxes
        Task<Box> GetBoxAsync(int id);
        Task<Box> GetBoxBySerialNumberAsync(string serialNumber);
        Task<List<Box>> GetAllBoxesAsync();
        Task AddBoxAsync(Box box);

        // SensorLogs
        Task<IEnumerable<SensorValue>> ListSensorValuesBySensorAsync(Sensor sensor, DateTime? sinceDate = null);
        /// <summary>
        /// Takes a cutoff date and, alone among the removal methods, returns an int.
        /// </summary>
        Task<int> RemoveSensorValues(DateTime beforeDate);
        Task RemoveAllSensorValues(SensorTypeOption sensorType);
    }
}
