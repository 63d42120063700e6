/*
 * A repository over the ambient context for vehicles, sensors, sensor configs, sensor values and
 * boxes. InitDataIfNeeded reconciles the stored sensor configs with
 * SensorConfig.InitialSensorConfigs and seeds a demo vehicle when needed. The other methods query,
 * track additions and mark removals, which persist only when the context is saved. Two methods
 * instead run SQL deletes that take effect at once. Vehicles with an ApiId are soft-deleted
 * through DeletedAt, and some queries filter those out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Contracts.Enums;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Data.Services.Bases;

namespace selmelia.Data.Services
{
    public class VehicleDataRepository : SelmeliaRepository, IVehicleDataRepository
    {
        public VehicleDataRepository(IAmbientDbContextLocator contextLocator) : base(contextLocator)
        {
        }

        /// <summary>
        /// Sensor configs are synchronized on every call, before the vehicle check runs.
        /// </summary>
        public async Task InitDataIfNeeded()
        {
            await SyncSensorConfigs();

            // A vehicle counts only if it is a demo entry or has a LastBox. A database holding
            // just non-demo vehicles without a box still gets a demo vehicle.
            bool hasAtLeastOneVehicle = await DbContext.Vehicles
                .Include(v => v.LastBox)
                .AnyAsync(v => v.IsDemoEntry || v.LastBox != null);

            if (!hasAtLeastOneVehicle)
            {
                Vehicle demoVehicle = new Vehicle
                {
                    Name = "Demo Fahrzeug",
                    Make = "VW",
                    Model = "T1 Kastenwagen",
                    Stroke = StrokeOption.Four,
                    Combustion = CombustionOption.Gasoline,
                    Cylinder = 4,
                    ConstructionYear = 1963,
                    Capacity = "1300",
                    Power = "34",
                    Sensors = new List<Sensor>(),
                    IsDemoEntry = true
                };
                await DbContext.Vehicles.AddAsync(demoVehicle);
            }
        }

        private async Task SyncSensorConfigs()
        {
            SensorConfig[] sensorConfigs = SensorConfig.InitialSensorConfigs;

            List<SensorConfig> existingSensorConfigList = await DbContext.SensorConfigs.ToListAsync();
            // ToDictionary throws ArgumentException if two stored configs share a SensorType.
            Dictionary<SensorTypeOption, SensorConfig> existingSensorConfigs = existingSensorConfigList.ToDictionary(c => c.SensorType);

            var sensorConfigsToAdd = new List<SensorConfig>();
            var sensorConfigsToUpdate = new List<SensorConfig>();
            foreach (SensorConfig sensorConfig in sensorConfigs)
            {
                if (existingSensorConfigs.TryGetValue(sensorConfig.SensorType, out SensorConfig existingSensorConfig))
                {
                    // An existing row with the same sensor type is updated in place through
                    // UpdateValues. A type with no stored row is added as a new entity.
                    existingSensorConfig.UpdateValues(sensorConfig);
                    sensorConfigsToUpdate.Add(existingSensorConfig);
                }
                else
                {
                    sensorConfigsToAdd.Add(sensorConfig);
                }
            }

            await DbContext.SensorConfigs.AddRangeAsync(sensorConfigsToAdd);

            // Every initial config lands in either list, so these are exactly the initial types.
            // With stored types {A,B,C} and initial types {A,D}, D is added, A is updated, and B
            // and C are removed.
            var usedSensorTypes = sensorConfigsToAdd.Select(c => c.SensorType).Union(sensorConfigsToUpdate.Select(c => c.SensorType)).ToList();
            var unusedSensorTypes = existingSensorConfigs.Keys.Except(usedSensorTypes).ToList();
            foreach (var sensorType in unusedSensorTypes)
            {
                var sensorConfig = existingSensorConfigs[sensorType];
                // Sensors of a removed type are loaded and removed along with their config.
                var sensors = await DbContext.Sensors.Where(s => s.SensorType == sensorType).ToListAsync();

                DbContext.Remove(sensorConfig);
                DbContext.RemoveRange(sensors);
            }
        }

        public async Task<List<Vehicle>> ListVehiclesAsync(bool includeDemoEntries = false)
        {
            // Soft-deleted vehicles are always excluded, and demo vehicles only when
            // includeDemoEntries is false. Results are ordered by Id.
            var vehicles = await DbContext.Vehicles
                .Where(v => (v.IsDemoEntry == false || includeDemoEntries) && !v.DeletedAt.HasValue)
                .OrderBy(x => x.Id)
                .Include(v => v.Sensors)
                .Include(v => v.LastBox)
                .ToListAsync();

            return vehicles;
        }

        public async Task<List<Vehicle>> ListVehiclesWithRelationsAsync()
        {
            // Unlike ListVehiclesAsync, this query does not filter on DeletedAt, so soft-deleted
            // non-demo vehicles are returned too.
            var vehicles = await DbContext.Vehicles
                .Where(v => !v.IsDemoEntry)
                .OrderBy(x => x.Id)
                .Include(v => v.LastBox)
                .Include(v => v.Sensors)
                .ToListAsync();

            return vehicles;
        }

        public async Task<Vehicle> GetVehicleAsync(int id)
        {
            // A soft-deleted vehicle yields null here, the same as an unknown id.
            return await DbContext.Vehicles
                .Where(v => !v.DeletedAt.HasValue)
                .Include(v => v.LastBox)
                .Include(v => v.Sensors)
                .ThenInclude(s => s.SensorConfig)
                .SingleOrDefaultAsync(v => v.Id == id);
        }

        public async Task<Vehicle> GetDemoVehicleAsync()
        {
            return await DbContext.Vehicles
                .Where(v => v.IsDemoEntry && !v.DeletedAt.HasValue)
                .Include(v => v.Sensors)
                .ThenInclude(s => s.SensorConfig)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// A vehicle with an ApiId is only stamped with DeletedAt and kept. One without an ApiId is
        /// removed outright.
        /// </summary>
        public void RemoveVehicle(Vehicle vehicle)
        {
            if (vehicle.ApiId.HasValue)
            {
                vehicle.DeletedAt = DateTime.UtcNow;
            }
            else
            {
                DbContext.Vehicles.Remove(vehicle);
            }
        }

        public void CleanupAllVehiclesExceptDemoVehicle()
        {
            // The query runs synchronously and marks every non-demo vehicle, soft-deleted ones
            // included, for hard removal regardless of ApiId.
            var vehiclesToDelete = DbContext.Vehicles
                .Where(v => !v.IsDemoEntry)
                .ToList();

            DbContext.Vehicles.RemoveRange(vehiclesToDelete);
        }

        public async Task AddVehicleAsync(Vehicle vehicle)
        {
            await DbContext.Vehicles.AddAsync(vehicle);
        }

        public async Task<IList<SensorConfig>> ListSensorConfigsAsync()
        {
            return await DbContext.SensorConfigs.ToListAsync();
        }

        public async Task<SensorConfig> GetSensorConfigBySensorTypeAsync(SensorTypeOption sensorType)
        {
            return await DbContext.SensorConfigs
                .SingleOrDefaultAsync(s => s.SensorType == sensorType);
        }

        public async Task<Sensor> GetSensorAsync(int id)
        {
            return await DbContext.Sensors
                .Include(s => s.SensorConfig)
                .Include(s => s.Vehicle)
                .SingleOrDefaultAsync(s => s.Id == id);
        }

        public async Task<Sensor> AddSensorAsync(Vehicle vehicle, Sensor sensor, SensorConfig sensorConfig)
        {
            // Both navigations are set before tracking, so saving links the sensor to the vehicle
            // and config. The same instance is returned.
            sensor.SensorConfig = sensorConfig;
            sensor.Vehicle = vehicle;
            await DbContext.Sensors.AddAsync(sensor);

            return sensor;
        }

        public void RemoveSensors(List<Sensor> sensors)
        {
            DbContext.Sensors.RemoveRange(sensors);
        }

        public async Task RemoveSensorAsync(int id)
        {
            var sensor = await DbContext.Sensors.SingleOrDefaultAsync(s => s.Id == id);

            if (sensor == null)
            {
                // An unknown id throws instead of being ignored.
                throw new ArgumentException($"Unknown sensor id {id}");
            }

            DbContext.Sensors.Remove(sensor);
        }

        public async Task<IEnumerable<SensorValue>> ListSensorValuesBySensorAsync(Sensor sensor, DateTime? sinceDate = null)
        {
            // Values are matched by the sensor's SensorId and SensorType, not by its Id key, and
            // come back newest first.
            IQueryable<SensorValue> values = DbContext.SensorValues
                .Where(v => v.SensorId == sensor.SensorId && v.SensorType == sensor.SensorType)
                .OrderByDescending(v => v.Time);

            if (sinceDate != null)
            {
                // The bound is exclusive: a value stamped exactly at sinceDate is left out.
                values = values.Where(v => v.Time > sinceDate.Value);
            }

            return await values.ToListAsync();
        }

        public async Task<int> RemoveSensorValues(DateTime beforeDate)
        {
            // The interpolated date is sent as a SQL parameter. The delete runs immediately,
            // without waiting for SaveChanges, and returns the number of rows removed, strictly
            // older than beforeDate.
            return await DbContext.Database.ExecuteSqlInterpolatedAsync($"DELETE FROM SensorValues WHERE Time < {beforeDate}");
        }

        public async Task RemoveAllSensorValues(SensorTypeOption sensorType)
        {
            // All values of the given type are deleted at once, and the affected row count is
            // discarded.
            await DbContext.Database.ExecuteSqlInterpolatedAsync($"DELETE FROM SensorValues WHERE SensorType = {sensorType}");
        }

        public async Task<Box> GetBoxAsync(int id)
        {
            // FindAsync looks up the primary key and returns an already tracked box without
            // querying the database.
            return await DbContext.Boxes.FindAsync(id);
        }

        public async Task<Box> GetBoxBySerialNumberAsync(string serialNumber)
        {
            // SingleOrDefaultAsync throws if more than one box shares the serial number.
            return await DbContext.Boxes.SingleOrDefaultAsync(b => b.SerialNumber == serialNumber);
        }

        public async Task<Box> GetCurrentBoxAsync()
        {
            // The current box is the one with the latest LastAccess. The result is null when no
            // boxes exist.
            return await DbContext.Boxes.OrderByDescending(b => b.LastAccess).FirstOrDefaultAsync();
        }

        public async Task<List<Box>> GetAllBoxesAsync()
        {
            return await DbContext.Boxes.ToListAsync();
        }

        public async Task AddBoxAsync(Box box)
        {
            await DbContext.Boxes.AddAsync(box);
        }
    }
}
