/*
 * Manages one Bluetooth LE connection to a box. It scans for devices by name, connects to a
 * discovered device or to a known id, checks the box id and version, and builds the sensor list
 * from the box's custom GATT service. Every connect path runs through TrySetupBox, which sets
 * ConnectedBox before any check, so Disconnect and the connection-lost handler can find the device
 * to drop. The search token source is shared between the scan methods and the discovery handler,
 * which cancels it on the next discovered device. Sensor id characteristics built during discovery
 * are kept so StartUpdatingSensorIds can subscribe to them and the ConnectedBox setter can stop
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Bluetooth.Contracts;
using selmelia.Core.Bluetooth.Definitions;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Exceptions;
using selmelia.Core.SelmeliaBox;
using selmelia.Core.Model.Config;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace selmelia.Core.Bluetooth
{
    public partial class BluetoothBoxService : IBluetoothBoxService
    {
        private readonly IMvxLog _log;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IAdapter _adapter;
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// Custom GATT service that holds the sensor characteristics; sensor discovery and value
        /// updates both look it up on the device.
        /// </summary>
        private static readonly Guid SelmeliaServiceId = new Guid("0000dcff-1212-efde-1523-785fef13d122");

        /// <summary>
        /// Set only by searches that should stop early; AdapterDeviceDiscovered cancels and clears
        /// it on the next discovered device, so a linked scan ends after its first match.
        /// </summary>
        private CancellationTokenSource _searchCancellationTokenSource;
        private BluetoothBox _connectedBox;

        /// <summary>
        /// Replaced on each sensor discovery; null until discovery runs and again after the box is
        /// cleared.
        /// </summary>
        private List<SensorIdCharacteristic> _sensorIdCharacteristics;

        public BluetoothBoxService(IMvxLogProvider provider, IBluetoothLE bluetoothLe, IAdapter adapter,
            IDbContextScopeFactory scopeFactory, IVehicleDataRepository vehicleDataRepository,
            IDeviceService deviceService)
        {
            _log = provider.GetLogFor<SelmeliaBoxService>();
            _bluetoothLe = bluetoothLe;
            _adapter = adapter;
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _deviceService = deviceService;

            // Handlers are attached once for the service's lifetime; the connection-lost handler
            // filters for the current box itself.
            _adapter.DeviceDiscovered += AdapterDeviceDiscovered;
            _adapter.DeviceConnectionLost += AdapterDeviceConnectionLost;
        }

        public event EventHandler ConnectedBoxChanged;
        public event EventHandler ConnectedSensorsChanged;
        public event EventHandler ConnectionLost;

        /// <summary>
        /// TrySetupBox compares the box's reported version against this and refuses the box with
        /// NotSupportedBoxVersionException.
        /// </summary>
        public string MinSupportedBoxVersion => "1.0.15";

        public BluetoothBox ConnectedBox
        {
            get => _connectedBox;
            private set
            {
                // Assigning the same box again raises no event.
                if (Equals(_connectedBox, value)) return;

                // Clearing the box stops the sensor id characteristics and drops them, so the next
                // connection starts from a fresh discovery.
                if (value == null)
                {
                    _sensorIdCharacteristics?.ForEach(c => { c.StopUpdating(); });
                    _sensorIdCharacteristics = null;
                }

                _connectedBox = value;
                ConnectedBoxChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the static plugin instance, not the injected _bluetoothLe.
        /// </summary>
        public bool IsOn => CrossBluetoothLE.Current.IsOn;

        public async Task<List<BluetoothBox>> Scan(bool stopSearchOnFirstDevice, TimeSpan timeout)
        {
            // The timeout source cancels the scan once the span has elapsed.
            return await Scan(stopSearchOnFirstDevice, new CancellationTokenSource(timeout).Token);
        }

        public async Task<List<BluetoothBox>> Scan(bool stopSearchOnFirstDevice, CancellationToken token)
        {
            if (stopSearchOnFirstDevice)
            {
                // With the link, the scan stops on whichever comes first: the caller's token or
                // the first discovered device.
                _searchCancellationTokenSource = new CancellationTokenSource();
                token = CancellationTokenSource.CreateLinkedTokenSource(_searchCancellationTokenSource.Token, token)
                    .Token;
            }

            // Name matching is case-insensitive and prefix-only, so "HTS_1234" and "selmelia_x" both
            // pass while devices without a name are ignored.
            bool Filter(IDevice device) =>
                device != null && device.Name != null &&
                (device.Name.ToLowerInvariant().StartsWith("hts_", StringComparison.Ordinal) ||
                 device.Name.ToLowerInvariant().StartsWith("selmelia_", StringComparison.Ordinal));

            _adapter.ScanMode = ScanMode.LowLatency;
            await _adapter.StartScanningForDevicesAsync(deviceFilter: Filter, allowDuplicatesKey: false, cancellationToken: token);

            // The result is the adapter's discovered list after the scan ends, each device wrapped
            // as a box.
            return _adapter.DiscoveredDevices.Select(d => new BluetoothBox(d)).ToList();
        }

        public async Task<BluetoothBox> SearchForKnownDeviceWithoutUuid(Box knownDevice, CancellationToken token)
        {
            // This search always stops early: the first device that passes the filter cancels the
            // scan through AdapterDeviceDiscovered.
            _searchCancellationTokenSource = new CancellationTokenSource();
            token = CancellationTokenSource
                .CreateLinkedTokenSource(_searchCancellationTokenSource.Token, token).Token;

            // The name must match exactly after lower-casing; with serial number "abc", a device
            // named "HTS_ABC" becomes "hts_abc" and passes.
            bool Filter(IDevice device) =>
                device != null && device.Name != null &&
                device.Name.ToLowerInvariant().Equals("hts_" + knownDevice.SerialNumber);

            await _adapter.StartScanningForDevicesAsync(deviceFilter: Filter, allowDuplicatesKey: false, cancellationToken: token);

            var discovered = _adapter.DiscoveredDevices.Select(d => new BluetoothBox(d)).ToList();
            await _adapter.StopScanningForDevicesAsync();

            // Unlike the filter, this comparison does not lower-case x.Name; null is returned when
            // nothing matches.
            return discovered.FirstOrDefault(x => x.Name == "hts_" + knownDevice.SerialNumber);
        }

        public async Task<BluetoothBox> ConnectToKnownDeviceWithoutUuid(Box knownDevice, CancellationToken token)
        {
            try
            {
                var device = await SearchForKnownDeviceWithoutUuid(knownDevice, token);
                // Null means no matching device was found before the token ended.
                if (device == null)
                    return null;

                // Connect logs its own failures, disconnects and returns null; only the version
                // exception comes out of it.
                return await Connect(device, token);
            }
            catch (NotSupportedBoxVersionException)
            {
                // Version errors pass through, so callers can tell an outdated box from an
                // ordinary connection failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, cancellation included, is logged and reported as null.
                _log.WarnException("Failed to connect with " + ex.Message, ex);
                _log.Trace(ex.StackTrace);
                return null;
            }
        }

        public async Task<BluetoothBox> ConnectToKnownDevice(Guid deviceId, CancellationToken token = new CancellationToken())
        {
            try
            {
                // With Bluetooth off, no attempt is made and null is returned.
                if (!_bluetoothLe.IsOn)
                {
                    return null;
                }

                var device = await _adapter.ConnectToKnownDeviceAsync(deviceId, new ConnectParameters(true, true), token);
                var box = new BluetoothBox(device);
                _log.Trace($"Connected to device {device} (id: {device.Id})");

                // Can throw the version exception after the box is already set as ConnectedBox;
                // that exception is rethrown below without a disconnect.
                await TrySetupBox(box);

                return box;
            }
            catch (NotSupportedBoxVersionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.WarnException("Failed to connect with " + ex.Message, ex);
                _log.Trace(ex.StackTrace);
                // Disconnect works through ConnectedBox, which TrySetupBox has set if the
                // connection got that far; otherwise it does nothing.
                await Disconnect();
                return null;
            }
        }

        public async Task<BluetoothBox> Connect(BluetoothBox box, CancellationToken token = new CancellationToken())
        {
            try
            {
                var device = box.Device;

                // Each connection attempt is capped at 20 seconds, on top of the caller's token.
                var timeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(20));
                var linkedToken = CancellationTokenSource.CreateLinkedTokenSource(token, timeoutToken.Token).Token;
                await _adapter.ConnectToDeviceAsync(device, new ConnectParameters(true, true), linkedToken);
                _log.Trace($"Connected to device {device}");

                await TrySetupBox(box);
                return box;
            }
            catch (NotSupportedBoxVersionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _log.WarnException("Failed to connect with " + ex.Message, ex);
                _log.Trace(ex.StackTrace);
                await Disconnect();
                return null;
            }
        }

        private async Task TrySetupBox(BluetoothBox box)
        {
            // Set first so that Disconnect can clean up a failure later in setup;
            // ConnectedBoxChanged therefore fires before any sensors exist.
            ConnectedBox = box;

            var boxId = await box.GetBoxId();
            // Without a box id, setup stops here: the box stays connected and set, but no version
            // check or sensor discovery runs.
            if (boxId == null)
            {
                return;
            }

            var boxVersion = await box.GetVersion();
            // An empty or null version skips the check; otherwise a comparison result of 1 or
            // more, with the minimum as first argument, rejects the box.
            if (!string.IsNullOrEmpty(boxVersion) &&
                Helpers.VersionsComparison.CompareVersions(MinSupportedBoxVersion, boxVersion) >= 1)
            {
                throw new NotSupportedBoxVersionException(MinSupportedBoxVersion, boxVersion, box.Device.Id);
            }

            // Sensors are assigned only after all checks pass.
            box.Sensors = await DiscoverSensors(box);
        }

        private async Task<List<BluetoothSensor>> DiscoverSensors(BluetoothBox box)
        {
            var h = await box.Device.GetServiceAsync(SelmeliaServiceId);
            if (h == null)
            {
                // A box without the custom service fails setup, and the connect methods turn that
                // into a disconnect and null.
                throw new ArgumentException($"Service {SelmeliaServiceId} not found");
            }

            var sensors = new List<BluetoothSensor>();
            // Default sensors come first, then the ones the box reports through its id
            // characteristics.
            sensors.AddRange(CreateDefaultSensors());
            sensors.AddRange((await GetAvailableSensors(h)).Select(s => new BluetoothSensor(s.SensorType, s.SensorId)));

            return sensors.ToList();
        }

        public async Task StartUpdatingSensorIds()
        {
            // A local copy, so clearing the field while the loop runs does not affect this loop.
            var sensorIdCharacteristics = _sensorIdCharacteristics;
            if (sensorIdCharacteristics == null)
            {
                // Nothing to start before discovery has run or after the box was cleared.
                return;
            }

            foreach (var characteristic in sensorIdCharacteristics)
            {
                // Each change of the available sensors triggers a full rediscovery through
                // UpdateSensors.
                characteristic.AvailableSensorsChanged += SensorIdCharacteristicAvailableSensorsChanged;
                await characteristic.StartUpdating();
            }
        }

        /// <summary>
        /// Needs a connected box, because ConnectedBox.Device is dereferenced without a null check.
        /// </summary>
        public async Task StartUpdatingSensorValues(List<ISensor> sensors)
        {
            var sensorCharacteristics = new Dictionary<Guid, ICharacteristic>();

            var service = await ConnectedBox.Device.GetServiceAsync(SelmeliaServiceId);
            // Sensors that share a definition share one characteristic, which is read and
            // subscribed once.
            var definitions = sensors.Select(s => s.CharacteristicDefinition).Distinct();

            foreach (var definition in definitions)
            {
                var characteristic = await service.GetCharacteristicAsync(definition.Id);
                if (characteristic != null)
                {
                    _log.Trace($"Read {definition}");
                    await characteristic.ReadAsync();
                    // Manual definitions are only read; all others also get notifications.
                    if (!definition.Manuel)
                    {
                        Exception characteristicStartUpdatesException = null;
                        // Up to three attempts, one second apart. If tries 1 and 2 fail and try 3
                        // succeeds, the stored error is cleared; if all three fail, the last error
                        // is rethrown and aborts the whole method.
                        for (var i = 0; i < 3; i++)
                        {
                            _log.Trace($"Start updates of {definition} (Try {i + 1})");
                            try
                            {
                                await characteristic.StartUpdatesAsync();
                                characteristicStartUpdatesException = null;
                                break;
                            }
                            catch (Exception e)
                            {
                                _log.Warn($"Start updates of {definition} failed with error {e.Message} (Try {i + 1})");
                                _log.Trace(e.StackTrace);
                                characteristicStartUpdatesException = e;
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }

                        if (characteristicStartUpdatesException != null)
                        {
                            throw characteristicStartUpdatesException;
                        }

                        characteristicStartUpdatesException = null;
                    }

                    sensorCharacteristics.Add(definition.Id, characteristic);
                }
            }

            // Every sensor needs its characteristic found above; if a definition was not found on
            // the service, the dictionary lookup throws.
            sensors.ForEach(s => s.RegisterCharacteristic(sensorCharacteristics[s.CharacteristicDefinition.Id]));
        }

        public async Task Disconnect()
        {
            // Without a connected box this does nothing.
            if (ConnectedBox?.Device != null)
            {
                await _adapter.DisconnectDeviceAsync(ConnectedBox.Device);
                // Clearing through the setter also stops the sensor id characteristics and raises
                // ConnectedBoxChanged.
                ConnectedBox = null;
            }
        }

        public async Task<string> GetSerialNumber(BluetoothBox box, CancellationToken token = new CancellationToken())
        {
            var needDisconnect = false;
            // Reading the id needs a connection. A disconnected box is connected just for the
            // read, with a 5-second cap, and dropped again afterwards; an already connected box
            // stays connected.
            if (box.Device.State != DeviceState.Connected)
            {
                var timeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                var linkedToken = CancellationTokenSource.CreateLinkedTokenSource(token, timeoutToken.Token);
                await _adapter.ConnectToDeviceAsync(box.Device, new ConnectParameters(true, true),
                    linkedToken.Token);
                needDisconnect = true;
            }

            var boxId = await box.GetBoxId();

            if (needDisconnect)
            {
                await _adapter.DisconnectDeviceAsync(box.Device);
            }

            return boxId;
        }

        private void AdapterDeviceDiscovered(object sender, DeviceEventArgs e)
        {
            _log.Trace($"Device {e.Device} discovered");

            // Only a search that asked to stop early has a token source here; cancelling it ends
            // that scan, and clearing the field means later discoveries cancel nothing.
            if (_searchCancellationTokenSource != null)
            {
                _searchCancellationTokenSource.Cancel();
                _searchCancellationTokenSource = null;
                _log.Trace("Search canceled because of option 'stopSearchOnFirstDevice'");
            }
        }

        private void AdapterDeviceConnectionLost(object sender, DeviceEventArgs e)
        {
            // Losses of other devices are ignored.
            if (!Equals(ConnectedBox?.Device, e.Device))
            {
                return;
            }

            var message = (e as DeviceErrorEventArgs)?.ErrorMessage ?? "<no message>";
            _log.Info($"${e.Device?.Name ?? "<no name>"} lost connection with message {message}");

            // Cleared before ConnectionLost is raised, so its handlers already see no connected
            // box.
            ConnectedBox = null;

            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An async void handler returns no task that anyone can observe, so errors are caught and
        /// logged here.
        /// </summary>
        private async void SensorIdCharacteristicAvailableSensorsChanged(object sender, EventArgs args)
        {
            try
            {
                await UpdateSensors();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Update sensors failed");
            }
        }

        private async Task UpdateSensors()
        {
            // A change that arrives after the box was cleared is ignored.
            if (ConnectedBox == null)
            {
                return;
            }

            // Rediscovery also rebuilds _sensorIdCharacteristics with new instances.
            ConnectedBox.Sensors = await DiscoverSensors(ConnectedBox);

            ConnectedSensorsChanged?.Invoke(this, EventArgs.Empty);
        }

        private async Task<IEnumerable<ISensor>> GetAvailableSensors(IService selmeliaService)
        {
            var availableSensors = new List<ISensor>();
            var sensorIdCharacteristics = new List<SensorIdCharacteristic>();
            // A single id characteristic definition is used, taken from static config; Select is
            // lazy, so the wrappers are created inside the loop below.
            var sensorIdsCharacteristic = new List<SensorIdsCharacteristicDefinition>
                {
                    CharacteristicDefinition<Characteristic2Definition>()
                }
                .Select(d => new SensorIdCharacteristic(d, selmeliaService));
            
            // The scope supplies the database context in which the repository query runs.
            using (var ctx = _scopeFactory.Create())
            {
                var sensorConfigs = await _vehicleDataRepository.ListSensorConfigsAsync();

                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var idCharacteristic in sensorIdsCharacteristic)
                {
                    // Initialization is awaited before AvailableSensors is read; each wrapper gets
                    // its own list copy of the configs.
                    await idCharacteristic.Initialize(sensorConfigs.ToList());
                    sensorIdCharacteristics.Add(idCharacteristic);
                    availableSensors.AddRange(idCharacteristic.AvailableSensors);
                }
            }

            // Replaces the list that StartUpdatingSensorIds subscribes to and that the
            // ConnectedBox setter stops.
            _sensorIdCharacteristics = sensorIdCharacteristics;

            return availableSensors;
        }

        /// <summary>
        /// Takes the definition instance of the given type from static configuration.
        /// </summary>
        private static TDefinition CharacteristicDefinition<TDefinition>() where TDefinition : CharacteristicDefinition
        {
            return Config.Static.GetCharacteristicDefinition<TDefinition>();
        }
    }
}
