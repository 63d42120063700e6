/*
 * Gathers the target device, the firmware and the update options. Start then wires a new
 * controller to a DFUServiceSelector built from this initiator and starts it. Callers set the
 * public option fields and call With before Start. If no firmware is set, Start reports
 * FileNotSpecified to the delegate and returns null.
 */
using selmelia.Dfu.DFUSelector;
using System;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using selmelia.Dfu.Types;

namespace selmelia.Dfu
{
    public class DFUServiceInitiator
    {
        internal DFUFirmware File;
        internal IDevice Target;
        private readonly IMvxLogProvider _logProvider;
        internal IBluetoothLE Btle;
        private readonly IMvxLog _log;

        public IDFUServiceDelegate Delegate;
        public IDFUProgressDelegate ProgressDelegate;
        public IDFUPeripheralSelectorDelegate PeripheralSelector;
        public bool ForceDfu = false;
        public bool EnableUnsafeExperimentalButtonlessServiceInSecureDfu = false;

        public bool AlternativeAdvertisingNameEnabled = true;
        /// <summary>
        /// Defaults to 12; DFUService sets it to 0.
        /// </summary>
        public ushort PacketReceiptNotificationParameter = 12;

        public DFUServiceInitiator(IBluetoothLE btle, IDevice device, IMvxLogProvider logProvider) {
            Btle = btle;
            Target = device;
            _logProvider = logProvider;
            _log = logProvider.GetLogFor<DFUServiceInitiator>();
            // A default selector is created here; assigning PeripheralSelector afterwards replaces
            // it.
            PeripheralSelector = new DFUPeripheralSelector();
        }

        public DFUServiceInitiator With(DFUFirmware firmware) {
            File = firmware;
            return this;
        }

        public DFUServiceController Start() {
            if (File == null) {
                Delegate?.DfuError(DFUError.FileNotSpecified, "Firmware not specified");
                return null;
            }

            var controller = new DFUServiceController();
            // The executor is attached to the controller before the selector starts, so the
            // controller the selector receives already has its executor.
            var selector = new DFUServiceSelector(this, controller, _logProvider);
            controller.Executor = selector;
            selector.Start();
            return controller;
        }
    }
}
