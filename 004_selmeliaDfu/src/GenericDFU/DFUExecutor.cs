/*
 * Adds firmware and multi-part handling to the base executor. After a part has been sent and the
 * device disconnects, the executor either moves on to the next part or finishes.
 */
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.Types;

namespace selmelia.Dfu.GenericDFU
{
    public abstract class DFUExecutor : BaseDFUExecutor, IDFUPeripheralDelegate
    {
        internal DFUFirmware Firmware;

        internal DFUExecutor(DFUServiceInitiator initiator)
        {
            Initiator = initiator;
        }

        public abstract void PeripheralDidBecomeReady();

        /// <summary>
        /// Returns true when another part was selected and the state was set to Connecting. False
        /// means no part is left, Completed was reported and the peripheral has been destroyed.
        /// </summary>
        public bool PeripheralDidDisconnectAfterFirmwarePartSent()
        {
            var remainingParts = Firmware.HasNextPart();
            if (remainingParts)
            {
                Firmware.SwitchToNextPart();
                Delegate?.DfuStateDidChange(DFUState.Connecting);
                return true;
            }
            Delegate?.DfuStateDidChange(DFUState.Completed);
            BasePeripheral.Destroy();
            return false;
        }
    }
}
