// Stand-in for the Plugin.BLE 2.x abstractions (not served here): the contracts, values and event args selmelia calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected,
        Limited
    }

    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }

    /// <summary>
    /// Plugin.BLE also defines higher flags, such as authenticated signed writes, extended
    /// properties and the encryption-required notify and indicate flags; only the six basic ones
    /// exist in this stub.
    /// </summary>
    [Flags]
    public enum CharacteristicPropertyType
    {
        Broadcast = 1,
        Read = 2,
        WriteWithoutResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32
    }

    /// <summary>
    /// Only two record types exist in this stub, while Plugin.BLE's enum lists many more, such as
    /// flags and the service UUID lists.
    /// </summary>
    public enum AdvertisementRecordType
    {
        CompleteLocalName = 0x09,
        ManufacturerSpecificData = 0xFF
    }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false)
        {
            AutoConnect = autoConnect;
            ForceBleTransport = forceBleTransport;
        }

        public bool AutoConnect { get; }
        public bool ForceBleTransport { get; }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        bool IsOn { get; }
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        event EventHandler<DeviceEventArgs> DeviceDisconnected;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        bool IsScanning { get; }
        ScanMode ScanMode { get; set; }
        IReadOnlyList<IDevice> DiscoveredDevices { get; }
        IReadOnlyList<IDevice> ConnectedDevices { get; }

        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);
        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
        DeviceState State { get; }
        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default);
        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);
    }

    public interface IService
    {
        Guid Id { get; }
        IDevice Device { get; }

        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Guid Id { get; }
        byte[] Value { get; }
        CharacteristicPropertyType Properties { get; }
        IService Service { get; }

        Task<byte[]> ReadAsync(CancellationToken cancellationToken = default);
        Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default);
        Task StartUpdatesAsync();
        Task StopUpdatesAsync();
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; }
    }

    public class DeviceBondStateChangedEventArgs : System.EventArgs
    {
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    public static class GuidExtension
    {
        public static string ToHexString(this byte[] bytes) => BitConverter.ToString(bytes);
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        /// <summary>
        /// Plugin.BLE builds this exception from the device id, the device name and a message, and
        /// exposes the id and name; this stub takes the message alone.
        /// </summary>
        public DeviceConnectionException(string message) : base(message)
        {
        }
    }
}
