/*
 * Starts a firmware update. The constructor begins a Bluetooth scan. StartDFU checks its arguments
 * and builds an initiator that carries the current delegates, with packet receipt notifications
 * set to 0. It then keeps the controller that the initiator returns.
 */
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace selmelia.Dfu
{
    public class DFUService : IDFUStartService
    {
        public IDFUServiceDelegate ServiceDelegate { get; set; }
        public IDFUProgressDelegate ProgressDelegate { get; set; }

        private readonly IMvxLogProvider _logProvider;
        private readonly IBluetoothLE _bluetoothLe;
        private DFUServiceController _dfuController;

        public DFUService(IMvxLogProvider logProvider, IBluetoothLE bluetoothLe) {
            _logProvider = logProvider;
            _bluetoothLe = bluetoothLe;
            // The returned task is not awaited, so scanning starts in the background and
            // construction does not wait for it.
            _bluetoothLe.Adapter.StartScanningForDevicesAsync();
        }

        public void StartDFU(IDevice device, DFUFirmware firmware) {
            if (device == null) {
                throw new ArgumentException("Device is null");
            }

            if (firmware == null || !firmware.Valid) {
                throw new ArgumentException("Firmware is null or invalid.");
            }

            // The delegate references are copied into the initiator here, so assigning
            // ServiceDelegate or ProgressDelegate after StartDFU does not change the initiator's
            // fields.
            var initiator = new DFUServiceInitiator(_bluetoothLe, device, _logProvider) {
                Delegate = ServiceDelegate,
                ProgressDelegate = ProgressDelegate,
                PacketReceiptNotificationParameter = 0
            };

            // Start returns null only without firmware, which the check above already rules out.
            _dfuController = initiator.With(firmware)
                .Start();
        }
    }
}
