// Stand-in for Plugin.BLE's Bluetooth LE stack (not served here): a plain device host. Its adapter finds only the
// devices a caller adds; the caller builds their services and characteristics, sets values, answers writes and
// sends notifications, as the box would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>Settable, so that each start of the app in one process gets a Bluetooth of its own.</summary>
        public static IBluetoothLE Current { get; set; } = new BluetoothLE();
    }

    public class BluetoothLE : IBluetoothLE
    {
        public bool IsOn { get; set; } = true;
        public IAdapter Adapter { get; } = new Adapter();
    }

    public class Adapter : IAdapter
    {
        private readonly List<Device> _devices = new List<Device>();
        private readonly List<IDevice> _discovered = new List<IDevice>();
        private Guid[] _scanUuids;
        private Func<IDevice, bool> _scanFilter;
        private CancellationTokenSource _scanStop;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        public bool IsScanning { get; private set; }
        public ScanMode ScanMode { get; set; }
        public int ScanTimeout { get; set; } = 10000;
        public IReadOnlyList<IDevice> DiscoveredDevices
        {
            get { lock (_devices) return _discovered.ToList(); }
        }

        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get { lock (_devices) return _devices.Where(d => d.State == DeviceState.Connected).ToList<IDevice>(); }
        }

        /// <summary>Brings a device into reach; a running scan finds it at once.</summary>
        public void AddDevice(Device device)
        {
            lock (_devices) _devices.Add(device);
            Discover(device);
        }

        /// <summary>The device ends the link from its side (it restarts or goes away).</summary>
        public void LoseConnection(IDevice device, string message = null)
        {
            if (device.State != DeviceState.Connected) return;
            ((Device)device).SetState(DeviceState.Disconnected);
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = message });
        }

        /// <summary>
        /// allowDuplicatesKey and ScanMode change nothing here. A scan that runs out its
        /// ScanTimeout just ends, without the ScanTimeoutElapsed event that Plugin.BLE raises.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            lock (_devices) _discovered.Clear();
            _scanUuids = serviceUuids;
            _scanFilter = deviceFilter;
            _scanStop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            IsScanning = true;
            try
            {
                List<Device> inReach;
                lock (_devices) inReach = _devices.ToList();
                foreach (var device in inReach) Discover(device);
                await Task.Delay(ScanTimeout, _scanStop.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                IsScanning = false;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            _scanStop?.Cancel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The device moves straight to Connected and never passes through Connecting. The connect
        /// parameters and the cancellation token are ignored.
        /// </summary>
        public async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            if (!(device is Device known) || !InReach(known))
                throw new DeviceConnectionException($"Device {device?.Name} is not in reach");
            if (known.State == DeviceState.Connected) return;
            known.SetState(DeviceState.Connected);
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = known });
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            Device device;
            lock (_devices) device = _devices.FirstOrDefault(d => d.Id == deviceGuid);
            if (device == null) throw new DeviceConnectionException($"Device {deviceGuid} is not in reach");
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken);
            return device;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (device is Device known && known.State == DeviceState.Connected)
            {
                known.SetState(DeviceState.Disconnected);
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = known });
            }
            return Task.CompletedTask;
        }

        private bool InReach(Device device)
        {
            lock (_devices) return _devices.Contains(device);
        }

        private void Discover(Device device)
        {
            if (!IsScanning) return;
            if (_scanUuids != null && _scanUuids.Length > 0 && !device.Services.Any(s => _scanUuids.Contains(s.Id))) return;
            if (_scanFilter != null && !_scanFilter(device)) return;
            lock (_devices)
            {
                if (_discovered.Contains(device)) return;
                _discovered.Add(device);
            }
            DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
        }
    }

    public class Device : IDevice
    {
        internal readonly List<Service> Services = new List<Service>();

        public Device(Guid id, string name, params AdvertisementRecord[] advertisementRecords)
        {
            Id = id;
            Name = name;
            AdvertisementRecords = advertisementRecords;
        }

        public Guid Id { get; }
        public string Name { get; }
        public int Rssi { get; set; }
        public DeviceState State { get; private set; }
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        public Service AddService(Guid id)
        {
            var service = new Service(this, id);
            Services.Add(service);
            return service;
        }

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<IService>>(Services.ToList<IService>());

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) =>
            Task.FromResult<IService>(Services.FirstOrDefault(s => s.Id == id));

        /// <summary>A lost link also ends every notification subscription on it.</summary>
        internal void SetState(DeviceState state)
        {
            State = state;
            if (state == DeviceState.Disconnected)
                Services.ForEach(s => s.Characteristics.ForEach(c => c.EndUpdates()));
        }

        public override string ToString() => Name;
    }

    public class Service : IService
    {
        internal readonly List<Characteristic> Characteristics = new List<Characteristic>();

        internal Service(Device device, Guid id)
        {
            Device = device;
            Id = id;
        }

        public Guid Id { get; }
        public IDevice Device { get; }

        public Characteristic AddCharacteristic(Guid id, CharacteristicPropertyType properties)
        {
            var characteristic = new Characteristic(this, id, properties);
            Characteristics.Add(characteristic);
            return characteristic;
        }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() =>
            Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics.ToList<ICharacteristic>());

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) =>
            Task.FromResult<ICharacteristic>(Characteristics.FirstOrDefault(c => c.Id == id));
    }

    public class Characteristic : ICharacteristic
    {
        private bool _updating;

        internal Characteristic(Service service, Guid id, CharacteristicPropertyType properties)
        {
            Service = service;
            Id = id;
            Properties = properties;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id { get; }
        public IService Service { get; }
        public CharacteristicPropertyType Properties { get; }
        public byte[] Value { get; set; }

        /// <summary>What the device does with each value the app writes.</summary>
        public Action<byte[]> OnWrite { get; set; }

        /// <summary>
        /// Neither Properties nor the link state is checked. Plugin.BLE throws
        /// InvalidOperationException when a characteristic does not support reading.
        /// </summary>
        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Value);

        /// <summary>
        /// Properties is not checked, whereas Plugin.BLE throws InvalidOperationException for a
        /// characteristic that cannot be written. OnWrite runs synchronously before the result is
        /// returned, so a reply sent through Notify reaches ValueUpdated handlers before the caller
        /// resumes after its await.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            if (Service.Device.State != DeviceState.Connected) return Task.FromResult(false);
            Value = data;
            OnWrite?.Invoke(data);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Updates start even when Properties has neither Notify nor Indicate, where Plugin.BLE
        /// throws InvalidOperationException.
        /// </summary>
        public Task StartUpdatesAsync()
        {
            _updating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            _updating = false;
            return Task.CompletedTask;
        }

        /// <summary>The device sends a new value; the app hears it while updates are on.</summary>
        public void Notify(byte[] value)
        {
            Value = value;
            if (_updating) ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }

        internal void EndUpdates()
        {
            _updating = false;
            ValueUpdated = null;
        }
    }
}
