/*
 * Forwards each Secure DFU step to the DFU service of the base class. Each call passes a matching
 * Delegate method as the success callback and DefaultErrorCallback for failures, so every result
 * comes back to the Delegate asynchronously rather than as a return value. A few methods first set
 * shared base-class state (JumpingToBootloader, NewAddressExpected, Activating) so it is in place
 * when the reply arrives. The service's characteristics must be discovered before these calls can
 * reach the target.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Logging;
using selmelia.Dfu.Types;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.GenericDFU;
using selmelia.Dfu.SecureDFU.DFU;
using selmelia.Dfu.SecureDFU.Services;
using IDFUProgressDelegate = selmelia.Dfu.Interfaces.IDFUProgressDelegate;
using Range = selmelia.Dfu.Utilities.Range<int>;

namespace selmelia.Dfu.SecureDFU.Peripheral
{
    class SecureDFUPeripheral : BaseCommonDFUPeripheral<SecureDFUExecutor, SecureDFUService>
    {
        /// <summary>
        /// Copied from the initiator in the constructor. JumpToBootloader passes it on to decide
        /// whether the service tries to rename the bootloader first.
        /// </summary>
        internal bool AlternativeAdvertisingNameEnabled;

        internal override IList<Guid> RequiredServices
        {
            get
            {
                return new List<Guid>() { SecureDFUService.UUID };
            }
        }

        /// <summary>
        /// Secure DFU requires an init packet, whatever the firmware.
        /// </summary>
        public override bool IsInitPacketRequired()
        {
            return true;
        }

        internal SecureDFUPeripheral(DFUServiceInitiator initiator, IMvxLogProvider logProvider) : base(initiator, logProvider)
        {
            AlternativeAdvertisingNameEnabled = initiator.AlternativeAdvertisingNameEnabled;
        }

        internal void EnableControlPoint()
        {
            DfuService.EnableControlPoint(Delegate.PeripheralDidEnableControlPoint, DefaultErrorCallback);
        }

        public override bool IsInApplicationMode(bool forceDfu)
        {
            // When forceDfu is true, the result is true even without a buttonless characteristic,
            // and the warning is still logged.
            var result = DfuService.IsInApplicationMode() || forceDfu;
            if (result) _log.Warn("Application with buttonless update found");

            return result;
        }

        internal void JumpToBootloader()
        {
            // The flag goes back to false only in the error callback; the success callback is
            // empty. NewAddressExpected is captured before the jump request is sent.
            JumpingToBootloader = true;
            NewAddressExpected = DfuService.NewAddressExpected;

            DfuService.JumpToBootloaderMode(AlternativeAdvertisingNameEnabled, delegate (DFUError error, string s)
            {
                JumpingToBootloader = false;
                Delegate?.Error(error, s);
            },
            () => {});
        }

        internal void ReadDataObjectInfo()
        {
            // MaxSize, Offset and Crc are nullable, and .Value throws when one is missing. That
            // exception is caught and written to the console, so neither the Delegate nor the
            // error callback hears of it.
            DfuService.ReadDataObjectInfo(response =>
            {
                try
                {
                    Delegate?.PeripheralDidSendDataObjectInfo(response.MaxSize.Value, response.Offset.Value, response.Crc.Value);
                }catch(Exception ex)
                {
                    Console.WriteLine(ex);
                }
            },
            DefaultErrorCallback
            );
        }

        internal void ReadCommandObjectInfo()
        {
            // Unlike ReadDataObjectInfo, a missing field here throws out of the callback, and
            // Delegate is used without a null check.
            DfuService.ReadCommandObjectInfo(response =>
                Delegate.PeripheralDidSendCommandObjectInfo(response.MaxSize.Value, response.Offset.Value, response.Crc.Value),
            DefaultErrorCallback
            );
        }

        internal void CreateDataObject(uint length)
        {
            DfuService.CreateDataObject(length, Delegate.PeripheralDidCreateDataObject, DefaultErrorCallback);
        }

        internal void CreateCommandObject(uint length)
        {
            DfuService.CreateCommandObject(length, Delegate.PeripheralDidCreateCommandObject, DefaultErrorCallback);
        }

        internal void SendNextObject(Range range, DFUFirmware firmware, IDFUProgressDelegate progressDelegate)
        {
            DfuService.SendNextObject(range, firmware, progressDelegate, Delegate.PeripheralDidReceiveObject, DefaultErrorCallback);
        }

        /// <summary>
        /// The default of 0 asks the target to send no receipt notifications during an upload. The
        /// service stores the value for later object sends.
        /// </summary>
        internal void SetPRNValue(ushort value = 0)
        {
            DfuService.SetPacketReceiptNotificationValue(value, Delegate.PeripheralDidSetPRNValue, DefaultErrorCallback);
        }

        internal void SendInitPacket(byte[] packetData)
        {
            DfuService.SendInitPacket(packetData, Delegate.PeripheralDidReceiveInitPacket, DefaultErrorCallback);
        }

        internal void SendCalculateChecksumCommand()
        {
            // A missing Offset or Crc reaches the Delegate as 0 instead of throwing.
            DfuService?.CalculateChecksumCommand(response =>
                Delegate?.PeripheralDidSendChecksum(response.Offset.GetValueOrDefault(), response.Crc.GetValueOrDefault()),
            DefaultErrorCallback
            );
        }

        internal void SendExecuteCommand(bool activate = false)
        {
            // Activating is stored before Execute is sent, so it already holds this call's value
            // when PeripheralDidExecuteObject runs.
            Activating = activate;
            DfuService.ExecuteCommand(Delegate.PeripheralDidExecuteObject, DefaultErrorCallback);
        }
    }
}
