/*
 * Tracks which sensors a device reports through one Bluetooth characteristic. Initialize must run
 * first: it finds the characteristic by the definition's id, reads it once, and has the definition
 * turn that value and the sensor configs into sensors. StartUpdating subscribes to value
 * notifications. Each notification rebuilds the list, compares its sensor types with the previous
 * list, and raises AvailableSensorsChanged only when a type was added or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Data.Entities;
using JetBrains.Annotations;
using MvvmCross;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Core.Bluetooth.Definitions
{
    public class SensorIdCharacteristic
    {
        /// <summary>
        /// Null until Initialize finds the characteristic; GetAvailableSensors throws while it is
        /// null.
        /// </summary>
        [CanBeNull] private ICharacteristic _characteristic;
        private readonly SensorIdsCharacteristicDefinition _definition;
        private readonly IService _service;
        private List<SensorConfig> _sensorConfigs;
        private readonly IMvxLog _log;

        /// <summary>
        /// Null before Initialize, and replaced as a whole only when the set of sensor types
        /// changes.
        /// </summary>
        public List<ISensor> AvailableSensors { get;  private set; }
        public event EventHandler AvailableSensorsChanged;

        public SensorIdCharacteristic(SensorIdsCharacteristicDefinition definition, IService service)
        {
            _log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<SensorIdCharacteristic>();
            _service = service;
            _definition = definition;
        }

        /// <summary>
        /// Throws ArgumentException if the service has no characteristic with this id. The value is
        /// read before GetAvailableSensors, so the definition works from the current bytes.
        /// </summary>
        public async Task Initialize(List<SensorConfig> sensorConfigs)
        {
            _sensorConfigs = sensorConfigs;

            _characteristic = await _service.GetCharacteristicAsync(_definition.Id);
            if (_characteristic == null)
            {
                throw new ArgumentException($"Characteristic {_definition.Id} not found");
            }
            
            await _characteristic.ReadAsync();

            AvailableSensors = GetAvailableSensors();

            // Sensors without an id appear as "no Id" in the trace line.
            var sensorIds = string.Join(", ",
                AvailableSensors.Select(s => s.SensorId.HasValue ? s.SensorId.Value.ToString() : "no Id"));
            _log.Trace($"Sensors for {_definition.Id} with value {string.Join(",", _characteristic.Value)} are {sensorIds}");
        }

        /// <summary>
        /// Needs Initialize first, or GetAvailableSensors throws. The list is checked once before
        /// notifications start, and the handler is attached after StartUpdatesAsync completes.
        /// </summary>
        public async Task StartUpdating()
        {
            CheckIfSensorUpdateIsNeeded();
            await _characteristic.StartUpdatesAsync();
            _characteristic.ValueUpdated += CharacteristicOnValueUpdated;
        }

        /// <summary>
        /// Returns at once if no characteristic was found; a failure while detaching or stopping is
        /// only logged as a warning and is not passed on.
        /// </summary>
        public async void StopUpdating()
        {
            if (_characteristic == null)
            {
                return;
            }

            try
            {
                _characteristic.ValueUpdated -= CharacteristicOnValueUpdated;
                await _characteristic.StopUpdatesAsync();
            }
            catch (Exception e)
            {
                App.Log.Warn("Stop updating failed with " + e.Message + ", but should be okay-ish");
            }
        }

        private List<ISensor> GetAvailableSensors()
        {
            if (_characteristic == null)
            {
                throw new ArgumentException("SensorIdCharacteristic not initialized");
            }

            return this._definition.GetAvailableSensors(_characteristic, _sensorConfigs).ToList();
        }

        private void CharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs args)
        {
            App.Log.Trace(
                "IdCharacteristic's value changed to " + _characteristic?.Value.Aggregate("",
                    (s, b) => $"{s}, {b}"));
            CheckIfSensorUpdateIsNeeded();
        }

        /// <summary>
        /// If the types are unchanged, the new list is dropped and no event fires.
        /// </summary>
        private void CheckIfSensorUpdateIsNeeded()
        {
            var newAvailableSensors = GetAvailableSensors();
            var sensorChanges = this.GetChanges(AvailableSensors, newAvailableSensors);
            if (sensorChanges.HasChanges)
            {
                this.AvailableSensors = newAvailableSensors;
                App.Log.Trace($"Available Sensors are {String.Join(", ", newAvailableSensors.Select(s => s.SensorType))}");
                App.Log.Trace($"Added Sensors are {String.Join(", ", sensorChanges.AddedSensorTypes)}");
                App.Log.Trace($"Removed Sensors are {String.Join(", ", sensorChanges.RemovedSensorTypes)}");
                AvailableSensorsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compares distinct sensor types, not instances or ids. Example: old Temperature and
        /// Humidity against new Temperature and Pressure gives Pressure added and Humidity removed.
        /// A second sensor of a type already present is no change.
        /// </summary>
        private Change GetChanges(List<ISensor> oldSensors, List<ISensor> newSensors)
        {
            var oldSensorTypes = oldSensors.OrderBy(s => s.SensorType).Select(s => s.SensorType).Distinct().ToList();
            var newSensorTypes = newSensors.OrderBy(s => s.SensorType).Select(s => s.SensorType).Distinct().ToList();

            var addedSensorTypes = newSensorTypes.Where(t => !oldSensorTypes.Contains(t)).ToList();
            var removedSensorTypes = oldSensorTypes.Where(t => !newSensorTypes.Contains(t)).ToList();

            return new Change {AddedSensorTypes = addedSensorTypes, RemovedSensorTypes = removedSensorTypes};
        }

        private class Change
        {
            public List<SensorTypeOption> AddedSensorTypes { get; set; }
            public List<SensorTypeOption> RemovedSensorTypes { get; set; }

            public bool HasChanges => AddedSensorTypes.Any() || RemovedSensorTypes.Any();
        }
    }
}
