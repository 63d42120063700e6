/*
 * Shared base for DFU executors: it forwards pause, resume and abort to the peripheral object and
 * turns peripheral connection events into delegate reports, destroying the peripheral after each
 * one. The first error passed to Error is kept in _error, so a later disconnect reports that error
 * rather than a generic disconnect.
 */
using System.Threading.Tasks;
using selmelia.Dfu.Devices;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.Types;

namespace selmelia.Dfu.GenericDFU
{
    public abstract class BaseDFUExecutor : IBaseExecutorAPI, IDFUController, IBasePeripheralDelegate
    {
        /// <summary>
        /// Holds only the first error reported through Error. When it is set,
        /// PeripheralDidDisconnect reports this pair instead of DeviceDisconnected.
        /// </summary>
        internal (DFUError?, string) _error = (null, null);

        internal abstract DFUServiceInitiator Initiator { get; set; }
        internal IBaseDFUPeripheralApi BasePeripheral { get; set; }

        /// <summary>
        /// Both delegates are read through Initiator on every access, so Initiator must be assigned
        /// before any peripheral callback fires.
        /// </summary>
        internal IDFUServiceDelegate Delegate => Initiator.Delegate;
        internal IDFUProgressDelegate ProgressDelegate => Initiator.ProgressDelegate;

        public abstract void Start();

        public bool Pause() => BasePeripheral.Pause();

        public Task<bool> Resume() => BasePeripheral.Resume();

        public async Task<bool> Abort() => await BasePeripheral.Abort();


        #region IBasePeripheralDelegate

        public void PeripheralDidFailToConnect()
        {
            Delegate?.DfuError(DFUError.FailedToConnect, "Device failed to connect");
            BasePeripheral.Destroy();
        }

        public void PeripheralDidDisconnect()
        {
            if (_error.Item1 != null)
                Delegate?.DfuError(_error.Item1, _error.Item2);
            else
                Delegate?.DfuError(DFUError.DeviceDisconnected, "Device disconnected unexpectedly");
            BasePeripheral.Destroy();
        }

        public void PeripheralDidDisconnectAfterAborting()
        {
            Delegate?.DfuStateDidChange(DFUState.Aborted);
            BasePeripheral.Destroy();
        }

        #endregion

        #region IDFUPeripheralDelegate

        public virtual void Error(DFUError? error, string message)
        {
            // Later errors are ignored while one is recorded, so only the first error changes the
            // state and triggers a device reset.
            if (_error.Item1 == null)
            {
                _error = (error, message);
                Delegate?.DfuStateDidChange(DFUState.Error);
                BasePeripheral?.ResetDevice();
            }
        }

        #endregion
    }
}
