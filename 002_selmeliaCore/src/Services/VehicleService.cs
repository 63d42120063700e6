/*
 * Works out which stored vehicle a box with a given serial number and a set of sensor ids belongs
 * to. It tries looser strategies in turn: first a sensor id on a vehicle whose last box has that
 * serial, then the single undeleted vehicle on that box with no sensor ids, then optionally a
 * choice from the vehicle selection view. Each lookup opens its own read-only scope. A separate
 * method clears a user-chosen vehicle's sensors after a yes/no confirmation and saves the change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Data;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using Microsoft.EntityFrameworkCore;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace selmelia.Core.Services
{
    public class VehicleService : IVehicleService
    {
        private readonly IMvxLog _log;
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;

        public VehicleService(IMvxLogProvider logProvider, IDbContextScopeFactory scopeFactory, IVehicleDataRepository vehicleDataRepository, IAlertService alertService, IMvxNavigationService navigationService)
        {
            _log = logProvider.GetLogFor<VehicleService>();
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _alertService = alertService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Returns the vehicle id, or null when no strategy yields a vehicle or the one found is a
        /// demo entry.
        /// </summary>
        public async Task<int?> SelectVehicle(string serialNumber, IList<int> sensorIds
            , bool allowUserInput = true)
        {
            _log.Trace($"Determine vehicle for box {serialNumber} and sensors {string.Join(", ", sensorIds)}");

            var vehicle = await SelectVehicleFromSerialNumberAndSensorIds(serialNumber, sensorIds);
            // Because of ??=, each later strategy runs only while the result is still null. With
            // allowUserInput false, the user is never prompted.
            vehicle ??= await SelectEmptyVehicleFormSerialNumber(serialNumber);
            if (allowUserInput) vehicle ??= await SelectVehicleFromUserInput();

            // Demo entries are rejected no matter which strategy found them.
            if (vehicle == null || vehicle.IsDemoEntry)
            {
                _log.Warn("Could not determine vehicle");
                return null;
            }

            return vehicle.Id;
        }

        /// <summary>
        /// Tries each distinct sensor id in order and returns the first vehicle matched. If no id
        /// matches, it returns null.
        /// </summary>
        private async Task<Vehicle?> SelectVehicleFromSerialNumberAndSensorIds(string serialNumber, IList<int> sensorIds)
        {
            using var scope = _scopeFactory.CreateReadOnly();
            var context = scope.DbContexts.Get<SelmeliaDbContext>();

            foreach (var sensorId in sensorIds.Distinct())
            {
                try
                {
                    // SingleOrDefaultAsync throws when two or more distinct vehicles match. The
                    // catch below swallows that, and the loop moves on to the next sensor id.
                    var vehicle = await context.Sensors
                        .Include(s => s.Vehicle)
                        .ThenInclude(v => v.LastBox)
                        .Where(s => s.SensorId == sensorId && s.Vehicle.LastBox.SerialNumber == serialNumber)
                        .Select(s => s.Vehicle)
                        .Distinct()
                        .SingleOrDefaultAsync();
                    if (vehicle != null) return vehicle;
                }
                catch (System.InvalidOperationException)
                {
                    // Could occur when the combination serialNumber+sensorId is not unique
                }
            }
            
            return null;
        }

        private async Task<Vehicle?> SelectEmptyVehicleFormSerialNumber(string serialNumber)
        {
            using var scope = _scopeFactory.CreateReadOnly();

            // The sensor filter runs in memory after ToListAsync. A vehicle whose Sensors is null
            // counts as having no assigned sensor ids.
            var candidates = (await scope.DbContexts.Get<SelmeliaDbContext>()
                .Vehicles
                .Include(v => v.LastBox)
                .Include(v => v.Sensors)
                .Where(v => v.LastBox.SerialNumber == serialNumber && !v.DeletedAt.HasValue)
                .ToListAsync())
                .Where(v => v.Sensors?.All(s => !s.SensorId.HasValue) ?? true)
                .ToList();

            // Only an unambiguous match counts. For example, two empty vehicles on the same box
            // give two candidates, so this returns null and the caller falls through to user
            // input.
            if (candidates.Count() != 1) return null;

            return candidates.First();
        }

        private async Task<Vehicle?> SelectVehicleFromUserInput()
        {
            var vehiclesNavigationParameter = new VehiclesNavigationParameter
            {
                ShowDemoVehicle = false
            };
            int? vehicleIdFromUserInput = await _navigationService.Navigate<VehiclesSelectViewModel, VehiclesNavigationParameter, int?>(vehiclesNavigationParameter);
            // A null result from the selection view ends the lookup with null, without opening a
            // scope.
            if (vehicleIdFromUserInput == null) return null;

            // Opened before the repository call so the lookup runs inside a read-only scope.
            using var scope = _scopeFactory.CreateReadOnly();
            return await _vehicleDataRepository.GetVehicleAsync(vehicleIdFromUserInput.Value);
        }

        /// <summary>
        /// Returns true when the vehicle may be used and false when the user declines the alert. It
        /// throws for an unknown id.
        /// </summary>
        public async Task<bool> PrepareVehicleForSelectionByUser(int vehicleId)
        {
            // A writable scope is needed because the sensor removal below is saved through it.
            using var scope = _scopeFactory.Create();

            var vehicle = await _vehicleDataRepository.GetVehicleAsync(vehicleId);
            if (vehicle == null) throw new System.ArgumentException($"Unknown vehicle id {vehicleId}");

            // Check if sensors are already assigned to ensure no overwriting risk
            if (!vehicle.Sensors.Any(s => s.SensorId != null)) return true;

            var alert = Alert.CreateYesNoAlert(Strings.VehicleSelectionByUserHead, Strings.VehicleSelectionByUserMessage);
            if (!await _alertService.Show(alert)) return false;

            // Removes every sensor of the vehicle, not only those with ids, and then persists the
            // removal in this scope.
            _vehicleDataRepository.RemoveSensors(vehicle.Sensors);
            await scope.SaveChangesAsync();

            return true;
        }
    }
}
