/*
 * Wraps one Plugin.BLE IDevice and exposes box operations as async calls, each of which goes
 * through the private Read or Write helper. Both helpers look up a characteristic definition type
 * in Config.Static and scan the device's services for the matching characteristic. They read its
 * current value, then either decode it through the definition or let the definition build bytes to
 * write back. Every call limits its own work to five seconds by linking a timeout to the caller's
 * token. The Sensors list of BluetoothSensor entries is only held here for other code to fill and
 * read.
 */
using selmelia.Contracts.Models;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Model.Config;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace selmelia.Core.Bluetooth
{
    /// <summary>
    /// Immutable pairing of a sensor type with an optional numeric ID, both set once in the
    /// constructor.
    /// </summary>
    public class BluetoothSensor
    {
        public BluetoothSensor(selmelia.Contracts.Enums.SensorTypeOption sensorType, int? sensorId)
        {
            SensorType = sensorType;
            SensorId = sensorId;
        }

        public selmelia.Contracts.Enums.SensorTypeOption SensorType { get; }

        public int? SensorId { get; }

        /// <summary>
        /// Builds a fresh SensorKey from the two properties on every access rather than storing
        /// one.
        /// </summary>
        public SensorKey SensorKey => new SensorKey(SensorType, SensorId);
    }

    public class BluetoothBox
    {
        private string _boxId;

        public BluetoothBox(IDevice device)
        {
            Device = device;
            Sensors = new List<BluetoothSensor>();
        }

        internal IDevice Device { get; }

        public string Name => Device.Name;

        /// <summary>
        /// Starts empty and has a public setter, so callers may replace the whole list; nothing in
        /// this class reads it.
        /// </summary>
        public List<BluetoothSensor> Sensors { get; set; }

        /// <summary>
        /// Gives false both when the box reports offline and when the characteristic cannot be
        /// found, since Read then returns default(bool).
        /// </summary>
        public async Task<bool> IsBoxOnline(CancellationToken token = default)
        {
            return await Read((Characteristic1Definition definition,
                                     ICharacteristic characteristic) => definition.GetBoxOnlineStatus(characteristic),
                                     token);
        }

        public async Task SetBoxOnlineStatus(CancellationToken token = default)
        {
            await Write((Characteristic1Definition definition,
                         ICharacteristic characteristic) => definition.SetBoxOnlineStatus(characteristic),
                          token);
        }

        public async Task SetShutdown(CancellationToken token = default)
        {
            await Write((Characteristic1Definition definition,
                         ICharacteristic characteristic) => definition.SetShutdown(characteristic),
                          token);
        }

        /// <summary>
        /// Sends the phone's local time from DateTime.Now, not UTC, through
        /// Characteristic7Definition.
        /// </summary>
        public async Task SyncBoxTime(CancellationToken token = default)
        {
            await Write((Characteristic7Definition definition, ICharacteristic characteristic) => definition.SetTime(characteristic, DateTime.Now), token);
        }

        /// <summary>
        /// Returns the cached _boxId when it is set; otherwise it reads from the device, and yields
        /// null if the characteristic is missing.
        /// </summary>
        public async Task<string> GetBoxId(CancellationToken token = default)
        {
            return _boxId ?? await Read((Characteristic1Definition definition,
                                         ICharacteristic characteristic) => definition.GetBoxId(characteristic),
                                         token);
        }

        public async Task<bool> GetAlarm(CancellationToken token = default)
        {
            return await Read((Characteristic1Definition definition,
                         ICharacteristic characteristic) => definition.GetAlarm(characteristic),
                         token);
        }

        public async Task<string> GetVersion(CancellationToken token = default)
        {
            return await Read((Characteristic1Definition definition,
                         ICharacteristic characteristic) => definition.GetVersion(characteristic),
                         token);
        }

        /// <summary>
        /// The lambda captures the enabled flag and passes it to the definition when Write builds
        /// the bytes.
        /// </summary>
        public async Task SetAlarm(bool enabled, CancellationToken token = default)
        {
            await Write((Characteristic1Definition definition, ICharacteristic characteristic) => definition.SetAlarm(characteristic, enabled), token);
        }

        /// <summary>
        /// Both type arguments are inferred from the lambda: TDefinition from its first parameter
        /// type and T from what the decoder returns.
        /// </summary>
        private async Task<T> Read<T, TDefinition>(Func<TDefinition, ICharacteristic, T> reader, CancellationToken token = default) where TDefinition : CharacteristicDefinition
        {
            // The linked token cancels when either the caller's token or a new five-second timer
            // fires; with default(CancellationToken) the call still gives up after five seconds.
            token = CancellationTokenSource
                .CreateLinkedTokenSource(token, new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token).Token;

            var definition = Config.Static.GetCharacteristicDefinition<TDefinition>();

            var characteristic = await GetCharacteristic(definition, token);
            // A missing characteristic is not an error here: bool reads give false and string
            // reads give null.
            if (characteristic == null) return default;

            // Every call reads the current value from the device.
            await characteristic.ReadAsync(token);

            // The decoder runs only after ReadAsync completes, so it works on the value just read
            // from the device.
            return reader(definition, characteristic);
        }

        /// <summary>
        /// Writes are also capped at 5 seconds. A failed write, including a timeout or a missing
        /// characteristic, throws to the caller.
        /// </summary>
        private async Task Write<TDefinition>(Func<TDefinition, ICharacteristic, byte[]> writer, CancellationToken token = default) where TDefinition : CharacteristicDefinition
        {
            token = CancellationTokenSource
                .CreateLinkedTokenSource(token, new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token).Token;

            var definition = Config.Static.GetCharacteristicDefinition<TDefinition>();

            var characteristic = await GetCharacteristic(definition, token);

            // The write path also reads first, so the writer gets the characteristic with its
            // current value and a definition can build the new bytes from it.
            await characteristic.ReadAsync(token);

            var value = writer(definition, characteristic);
            await characteristic.WriteAsync(value, token);
        }

        /// <summary>
        /// Fetches the service list again on each call and returns the first characteristic whose
        /// ID matches the definition, in the order the device lists its services, or null if no
        /// service has it. Only GetServicesAsync receives the token.
        /// </summary>
        private async Task<ICharacteristic> GetCharacteristic(Model.Bluetooth.Characteristic definition, CancellationToken token = default)
        {
            var services = await Device.GetServicesAsync(token);
            var serviceList = services.ToList();
            foreach (var service in serviceList)
            {
                App.Log.Trace($"Check if {service.Id} contains characteristic {definition.Id}");
                var characteristic = await service.GetCharacteristicAsync(definition.Id);
                if (characteristic != null)
                {
                    return characteristic;
                }
            }

            return null;
        }
    }
}
