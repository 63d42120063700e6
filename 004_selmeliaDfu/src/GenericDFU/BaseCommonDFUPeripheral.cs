// The DFU target as the executors see it: connects it, finds the DFU service and its characteristics, and tells
// the executor about disconnects (after an abort, for the jump to the bootloader, after a sent part, or unexpected).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using selmelia.Dfu.Devices;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.Types;

namespace selmelia.Dfu.GenericDFU
{
    /// <summary>
    /// What can be asked of a running DFU transfer.
    /// </summary>
    public interface IDFUController
    {
        bool Pause();
        Task<bool> Resume();
        Task<bool> Abort();
    }

    public interface IDFUPeripheralAPI : IBaseDFUPeripheralApi
    {
        string BootloaderName { get; set; }
    }

    /// <summary>
    /// A DFU service bound to one peripheral: it finds the characteristics, reports through the
    /// given callbacks, and is torn down by Destroy.
    /// </summary>
    public interface IDFUService : IDFUController
    {
        IDFUPeripheralAPI TargetPeripheral { get; set; }
        Task<IReadOnlyList<ICharacteristic>> DiscoverCharacteristics(Callback success, ErrorCallback report);
        void Destroy();
    }

    /// <summary>
    /// Generic over the executor that receives the events and over the service type. Start creates
    /// the service by reflection, so TService needs a public constructor taking an IService and an
    /// IMvxLogProvider.
    /// </summary>
    public abstract class BaseCommonDFUPeripheral<TExecutor, TService> : IDFUPeripheralAPI
        where TExecutor : class, IDFUPeripheralDelegate
        where TService : class, IDFUService
    {
        private readonly DFUServiceInitiator _initiator;
        private readonly IMvxLogProvider _logProvider;
        /// <summary>
        /// Set by Abort and cleared by Start, so the disconnect after an abort is reported as such.
        /// </summary>
        private bool _aborted;
        protected IMvxLog _log;

        /// <summary>
        /// Service ids are tried in order, and the first one found on the target is used. The first
        /// id is also the scan filter when the bootloader appears under a new address.
        /// </summary>
        internal abstract IList<Guid> RequiredServices { get; }
        public abstract bool IsInitPacketRequired();
        public abstract bool IsInApplicationMode(bool forceDfu);

        internal TService DfuService;
        internal TExecutor Delegate { get; set; }
        /// <summary>
        /// These flags are set from outside this class before the link drops. The disconnect
        /// handler reads them and clears JumpingToBootloader and Activating; NewAddressExpected is
        /// read only when reconnecting.
        /// </summary>
        internal bool JumpingToBootloader;
        internal bool NewAddressExpected;
        internal bool Activating;
        public string BootloaderName { get; set; }

        private IAdapter Adapter => _initiator.Btle.Adapter;

        protected BaseCommonDFUPeripheral(DFUServiceInitiator initiator, IMvxLogProvider logProvider)
        {
            _initiator = initiator;
            _logProvider = logProvider;
            _log = logProvider.GetLogFor(GetType());
        }

        /// <summary>
        /// async void, so failures go to the executor's callbacks and not to the caller. Start runs
        /// again after a bootloader jump and after a sent part, which is why it resets the abort
        /// flag and subscribes again.
        /// </summary>
        public async void Start()
        {
            _aborted = false;
            // Removing before adding keeps one subscription per event across repeated Starts, so
            // each disconnect is handled once.
            Adapter.DeviceDisconnected -= AdapterOnDeviceDisconnected;
            Adapter.DeviceDisconnected += AdapterOnDeviceDisconnected;
            // A lost connection goes to the same handler as a normal disconnect.
            Adapter.DeviceConnectionLost -= AdapterOnDeviceDisconnected;
            Adapter.DeviceConnectionLost += AdapterOnDeviceDisconnected;
            try
            {
                await Adapter.ConnectToDeviceAsync(_initiator.Target);
            }
            catch (Exception e)
            {
                _log.Error($"Connecting to the DFU target failed: {e.Message}");
                Delegate.PeripheralDidFailToConnect();
                return;
            }

            IService service = null;
            // ?? skips the lookup once a service is found; with ids A and B, B is looked up only
            // when A is absent.
            foreach (var id in RequiredServices)
                service = service ?? await _initiator.Target.GetServiceAsync(id);
            if (service == null)
            {
                DefaultErrorCallback(DFUError.DeviceNotSupported, "DFU Service not found");
                return;
            }

            DfuService = (TService)Activator.CreateInstance(typeof(TService), service, _logProvider);
            DfuService.TargetPeripheral = this;
            // The executor hears that the target is ready only after the characteristics are
            // found; failures go to DefaultErrorCallback.
            await DfuService.DiscoverCharacteristics(Delegate.PeripheralDidBecomeReady, DefaultErrorCallback);
        }

        protected void DefaultErrorCallback(DFUError error, string message) => Delegate.Error(error, message);

        public bool Pause() => DfuService?.Pause() ?? false;

        /// <summary>The service answers whether it is still paused; the executor is told whether it resumed.</summary>
        public async Task<bool> Resume() => DfuService != null && !await DfuService.Resume();

        public async Task<bool> Abort()
        {
            _aborted = true;
            // With a service, the abort is handed to it; without one, the target is simply
            // disconnected, and the handler reports this as after aborting.
            if (DfuService != null) return await DfuService.Abort();
            Disconnect();
            return true;
        }

        public void Destroy()
        {
            // From here on, no disconnect of the target reaches the executor.
            Adapter.DeviceDisconnected -= AdapterOnDeviceDisconnected;
            Adapter.DeviceConnectionLost -= AdapterOnDeviceDisconnected;
            DfuService?.Destroy();
        }

        /// <summary>After an error the target is only disconnected; no part is being activated then.</summary>
        public void ResetDevice()
        {
            Activating = false;
            JumpingToBootloader = false;
            Disconnect();
        }

        public void Disconnect() => Adapter.DisconnectDeviceAsync(_initiator.Target);

        private void AdapterOnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            // Events for other devices on the same adapter are ignored.
            if (e.Device?.Id != _initiator.Target.Id) return;

            // An abort is checked first, so it wins over a bootloader jump or an activation in
            // progress.
            if (_aborted)
            {
                Delegate.PeripheralDidDisconnectAfterAborting();
            }
            else if (JumpingToBootloader)
            {
                // Cleared before reconnecting, so a later disconnect is not taken as another jump.
                JumpingToBootloader = false;
                ReconnectToBootloader();
            }
            else if (Activating)
            {
                Activating = false;
                // The executor's answer decides whether to connect again for the next part.
                if (Delegate.PeripheralDidDisconnectAfterFirmwarePartSent()) Start();
            }
            else
            {
                Delegate.PeripheralDidDisconnect();
            }
        }

        /// <summary>
        /// A bootloader that comes up under a new address is found by a scan for the DFU service (and the name
        /// set before the jump); otherwise the same device is connected again.
        /// </summary>
        private async void ReconnectToBootloader()
        {
            if (NewAddressExpected)
            {
                IDevice found = null;
                // The scan gives up after 10 seconds, and it ends at once when the bootloader is
                // found.
                var scan = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                EventHandler<DeviceEventArgs> discovered = (s, e) =>
                {
                    // Only the first device the selector accepts is kept; later events are
                    // ignored.
                    if (found != null || !_initiator.PeripheralSelector.Select(e.Device, e.Device.AdvertisementRecords.ToList(), e.Device.Rssi, BootloaderName)) return;
                    found = e.Device;
                    scan.Cancel();
                };
                Adapter.DeviceDiscovered += discovered;
                await Adapter.StartScanningForDevicesAsync(_initiator.PeripheralSelector.FilterBy(RequiredServices.First()).ToArray(), cancellationToken: scan.Token);
                // Unsubscribed after the scan, so the handler does not outlive it.
                Adapter.DeviceDiscovered -= discovered;
                if (found == null)
                {
                    Delegate.PeripheralDidFailToConnect();
                    return;
                }
                // The found device becomes the target that Start connects to and that the
                // disconnect handler matches against.
                _initiator.Target = found;
            }
            Start();
        }
    }
}
