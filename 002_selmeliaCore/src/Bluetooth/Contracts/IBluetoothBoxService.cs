/*
 * Declares the Bluetooth service that scans for boxes, connects to one and streams its sensor
 * values. Connect methods return the connected box, and three events report a changed box, changed
 * sensors and a lost connection. Scanning ends by a timeout or a cancellation token and can stop
 * at the first device found.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Data.Entities;

namespace selmelia.Core.Bluetooth.Contracts
{
    public interface IBluetoothBoxService
    {
        event EventHandler ConnectedBoxChanged;

        event EventHandler ConnectedSensorsChanged;

        event EventHandler ConnectionLost;

        BluetoothBox ConnectedBox { get; }

        bool IsOn { get; }

        Task<List<BluetoothBox>> Scan(bool stopSearchOnFirstDevice, TimeSpan timeout);

        Task<List<BluetoothBox>> Scan(bool stopSearchOnFirstDevice, CancellationToken token);

        Task<BluetoothBox> ConnectToKnownDevice(Guid deviceId, CancellationToken token = default);

        /// <summary>
        /// Takes the stored box entity rather than a Guid, since the entity's BluetoothDeviceId is
        /// nullable.
        /// </summary>
        Task<BluetoothBox> ConnectToKnownDeviceWithoutUuid(Box knownDevice, CancellationToken token);

        Task<BluetoothBox> Connect(BluetoothBox box, CancellationToken token = default);

        Task StartUpdatingSensorValues(List<ISensor> sensors);

        Task Disconnect();

        Task<string> GetSerialNumber(BluetoothBox box, CancellationToken token = default);

        Task StartUpdatingSensorIds();
    }
}
