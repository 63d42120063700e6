/*
 * Runs the Secure DFU GATT service on a connected device. DiscoverCharacteristics must come first:
 * it binds the packet, control-point and buttonless characteristics, which stay null until then.
 * Commands are built as SecureDFURequest and written through the control point, and firmware bytes
 * go out through the packet characteristic. The Success and Report fields are shared. Discovery
 * uses them once and clears them, then each SendNextObject fills them with wrappers that also
 * clear the stored Firmware, Range and ProgressDelegate. Resume uses those stored fields to
 * continue a paused upload. Once Aborted is set it is never cleared here, and most later commands
 * disconnect through SendReset instead of sending.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using MvvmCross.Logging;
using selmelia.Dfu.Types;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.GenericDFU;
using selmelia.Dfu.SecureDFU.Characteristics;
using IDFUProgressDelegate = selmelia.Dfu.Interfaces.IDFUProgressDelegate;
using Range = selmelia.Dfu.Utilities.Range<int>;

namespace selmelia.Dfu.SecureDFU.Services
{
    class SecureDFUService : IDFUService, IDFUController
    {
        /// <summary>
        /// Matches compares a discovered service's id with this value.
        /// </summary>
        internal static Guid UUID = Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb");
        internal static Guid ExperimentalButtonlessDfuUUID = Guid.Parse("8E400001-F315-4F60-9FB8-838830DAEA50");
        IService Service;
        IMvxLogProvider _logProvider;
        IMvxLog _log;
        private SecureDFUPacket DfuPacketCharacteristic;
        private SecureDFUControlPoint DfuControlPointCharacteristic;
        /// <summary>
        /// Pause sets this, Resume clears it, and the upload callback checks it before sending more
        /// packets.
        /// </summary>
        bool Paused;
        bool Aborted;
        DFUFirmware Firmware;

        /// <summary>
        /// Set by SetPacketReceiptNotificationValue and passed to every SendNext. When it is 0, the
        /// target reports no byte counts during an object.
        /// </summary>
        ushort PacketReceiptNotificationNumber;
        Range Range;
        /// <summary>
        /// Holds the caller's callbacks during discovery, then the clearing wrappers made in
        /// SendNextObject.
        /// </summary>
        Callback Success;
        ErrorCallback Report;
        IDFUProgressDelegate ProgressDelegate;

        ButtonlessDFU ButtonlessDfuCharacteristic;
        public IDFUPeripheralAPI TargetPeripheral { get; set; }

        internal static bool Matches(IService service)
        {
            return service.Id.Equals(UUID);
        }

        public SecureDFUService(IService service, IMvxLogProvider logProvider)
        {
            _log = logProvider.GetLogFor<SecureDFUService>();
            Service = service;
            _logProvider = logProvider;
        }

        public void Destroy()
        {
            // ButtonlessDfuCharacteristic is not cleared here, so IsInApplicationMode can still
            // return true afterwards.
            DfuPacketCharacteristic = null;
            DfuControlPointCharacteristic = null;
            TargetPeripheral = null;
        }

        public bool Pause()
        {
            // After an abort, pausing is refused and false is returned.
            if (!Aborted) Paused = true;
            return Paused;
        }

        public async Task<bool> Resume()
        {
            // Firmware is non-null only while an upload is stored, so a pause outside an upload
            // just clears the flag. Paused ends false on every path, so the return value is false.
            if (!Aborted && Paused && (Firmware != null))
            {
                Paused = false;
                await DfuPacketCharacteristic.SendNext(PacketReceiptNotificationNumber,
                    Range,
                    Firmware,
                    ProgressDelegate,
                    Success,
                    Report);
            }
            else Paused = false;
            return Paused;
        }

        public async Task<bool> Abort()
        {
            Aborted = true;
            // If no upload is paused, only Aborted is set. A running upload then stops at its next
            // control-point callback, which sees Aborted and disconnects.
            if (Paused && (Firmware != null))
            {
                Firmware = null;
                Range = null;
                Success = null;
                Report = null;
                ProgressDelegate = null;
                SendReset(Report);
            }
            Paused = false;
            return Aborted;
        }

        // Discovering characteristics 
        public async Task<IReadOnlyList<ICharacteristic>> DiscoverCharacteristics(Callback success, ErrorCallback report)
        {
            // Stored so DidDiscoverCharacteristics can read them; it clears them again.
            this.Success = success;
            this.Report = report;

            var service = await Service.Device.GetServiceAsync(Service.Id);

            // If the device no longer lists the service, null is returned and neither callback
            // runs.
            if (service == null)
            {
                return null;
            }

            _log.Trace("Discovering characteristics in DFU Service...");

            _log.Debug("Peripheral GetCharacteristics Async for " + UUID.ToString());

            var characteristics = await service.GetCharacteristicsAsync();

            DidDiscoverCharacteristics(characteristics, service);

            return characteristics;
        }

        ///Buttonless
        internal void EnableControlPoint(Callback success, ErrorCallback report)
        {
            if (!Aborted)
            {
                // A found buttonless characteristic takes precedence, so in application mode only
                // it is enabled and control-point notifications are not turned on.
                if (ButtonlessDfuCharacteristic != null)
                {
                    _log.Info("Buttonless DFU characteristic enable");
                    ButtonlessDfuCharacteristic.Enable(success, report);
                }
                else
                {
                    _log.Info("DFU Control point characteristic enable");
                    DfuControlPointCharacteristic.EnableNotifications(success, report);
                }
            }
            else SendReset(report);
        }

        /* Commands */

        // Read Command Object Info
        internal void ReadCommandObjectInfo(SecureDFUControlPoint.SecureDFUResponseCallback response, ErrorCallback report)
        {
            if (!Aborted)
            {
                DfuControlPointCharacteristic.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.ReadCommandObjectInfo, null),
                    response,
                    report
                );
            }
            else SendReset(report);
        }

        // Read Data Object Info
        internal void ReadDataObjectInfo(SecureDFUControlPoint.SecureDFUResponseCallback response, ErrorCallback report)
        {
            if (!Aborted)
            {
                DfuControlPointCharacteristic.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.ReadDataObjectInfo, null),
                    response,
                    report
                );
            }
            else SendReset(report);
        }

        // Create Command Object
        internal void CreateCommandObject(uint length, Callback success, ErrorCallback report)
        {
            if (!Aborted)
            {
                DfuControlPointCharacteristic.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.CreateCommandObject, length),
                    success,
                    report
                );
            }
            else SendReset(report);
        }

        // Create Data Object
        internal void CreateDataObject(uint length, Callback success, ErrorCallback report)
        {
            if (!Aborted)
            {
                DfuControlPointCharacteristic.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.CreateDataObject, length),
                    success,
                    report
                );
            }
            else SendReset(report);
        }

        // Set receipt notif
        internal void SetPacketReceiptNotificationValue(ushort value, Callback success, ErrorCallback report)
        {
            // Stored before the request is sent and with no abort check, so the next object upload
            // uses it even if the write fails.
            PacketReceiptNotificationNumber = value;
            DfuControlPointCharacteristic.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.SetPacketReceiptNotification, value),
                delegate ()
                {
                    if (value > 0)
                    {
                        _log.Info(String.Format("Packet Receipt Notif enabled (Op Code = 2, Value = {0})", value));
                    }
                    else
                    {
                        _log.Info("Packet Receipt Notif disabled (Op Code = 2, Value = 0)");
                    }

                    success();
                },
                report
            );
        }

        // Calculate checksum
        internal void CalculateChecksumCommand(SecureDFUControlPoint.SecureDFUResponseCallback response, ErrorCallback report)
        {
            if (!Aborted)
            {
                DfuControlPointCharacteristic.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.CalculateChecksumCommand, null),
                    response,
                    report
                );
            }
            else SendReset(report);
        }

        // Execute
        internal void ExecuteCommand(Callback success, ErrorCallback report)
        {
            if (!Aborted)
            {
                DfuControlPointCharacteristic?.Send(new Models.SecureDFURequest(Models.SecureDFURequestType.ExecuteCommand, null),
                    success,
                    report
                );
            }
            else SendReset(report);
        }

        // SendReset is called to abort the DFU process.
        void SendReset(ErrorCallback report)
        {
            Aborted = true;
            TargetPeripheral.Disconnect();
        }

        /* Packets */

        internal void SendInitPacket(byte[] packetData, Callback success, ErrorCallback report)
        {
            DfuPacketCharacteristic.SendInitPacket(packetData, success, report);
        }

        /// <summary>
        /// Uploads one object. It stores the upload state, wraps both callbacks so they clear that
        /// state, and registers the control-point handler. Then it zeroes the packet counters and
        /// starts sending. The handler is registered before the first packet is written, so a
        /// notification during sending already has somewhere to go.
        /// </summary>
        internal void SendNextObject(Range range, DFUFirmware firmware, IDFUProgressDelegate progressDelegate, Callback success, ErrorCallback report)
        {
            if (Aborted)
            {
                SendReset(report);
                return;
            }

            this.Firmware = firmware;
            this.Range = range;
            this.ProgressDelegate = progressDelegate;

            // State is cleared before the caller's report runs, so a later Resume finds Firmware
            // null and does not resend.
            this.Report = delegate (DFUError error, string message)
            {
                this.Firmware = null;
                this.Range = null;
                this.Success = null;
                this.Report = null;
                this.ProgressDelegate = null;

                report(error, message);
            };

            // Clears the state, tells the control point the object was received, then calls the
            // caller's success.
            this.Success = delegate ()
            {
                this.Firmware = null;
                this.Range = null;
                this.Success = null;
                this.Report = null;
                this.ProgressDelegate = null;

                DfuControlPointCharacteristic?.PeripheralDidReceiveObject();

                success();
            };

            // The second callback runs for each receipt notification. A null count means the
            // target reported no byte total.
            DfuControlPointCharacteristic.WaitUntilUploadComplete(Success, delegate (uint? bytesReceived)
            {
                bool noBytesReportedByTarget = bytesReceived == null;
                _log.Trace($"{PacketReceiptNotificationNumber}");
                if (PacketReceiptNotificationNumber != 0 && noBytesReportedByTarget) // PRN is enabled, but target did not report object packets
                {
                    // The PRN count has already been reset, there is nothing here that we should handle. Just wait until we get a notification about CRC.
                    return;
                }

                if (!Paused && !Aborted)
                {
                    // BytesSent counts only this object's bytes, so adding range.Minimum gives the
                    // firmware offset. If the range starts at 4096 and 200 bytes were sent, 4296
                    // is compared with the reported count.
                    var bytesSent = DfuPacketCharacteristic.BytesSent + range.Minimum;

                    if (noBytesReportedByTarget || bytesSent == bytesReceived.Value)
                    {
                        // PRN is disabled, so target does not report number of bytes received. Or the number of bytes is correct.
                        // Send the next object.
                        DfuPacketCharacteristic.SendNext(PacketReceiptNotificationNumber, range, firmware, progressDelegate, () => {
                            // Success may already have been cleared by the wrapper, hence the
                            // null-conditional call.
                            Success?.Invoke();
                        }, Report);
                    }
                    else
                    {
                        // The number of bytes received does not equal to bytes sent.
                        Report?.Invoke(DFUError.BytesLost, $"{bytesSent} bytes were sent while {bytesReceived} bytes were reported as received");
                    }
                }
                else if (Aborted)
                {
                    this.Firmware = null;
                    this.Range = null;
                    this.Success = null;
                    this.Report = null;
                    this.ProgressDelegate = null;

                    SendReset(report);
                }
            }, Report);

            // Zeroes BytesSent, so the offset check above measures from the start of this object.
            DfuPacketCharacteristic.ResetCounters();

            if (!Paused && !Aborted)
            {
                DfuPacketCharacteristic.SendNext(PacketReceiptNotificationNumber, range, firmware, progressDelegate,  delegate ()
                {
                    Success();
                }, Report);
            }
            else if (Aborted)
            {
                this.Firmware = null;
                this.Range = null;
                this.Success = null;
                this.Report = null;
                this.ProgressDelegate = null;

                SendReset(report);
            }
        }

        private void DidDiscoverCharacteristics(IReadOnlyList<ICharacteristic> characteristics, IService service)
        {
            // Kept in locals because the fields are cleared next, which makes the discovery
            // callbacks one-shot.
            Callback success = this.Success;
            ErrorCallback report = this.Report;

            // Both callbacks are required to called in this initial discovery step
            this.Success = null;
            this.Report = null;

            _log.Info($"DFU characteristics discovered {characteristics.Count}");

            // A buttonless match calls success and returns at once. Any later characteristics are
            // not looked at, and the control-point and packet checks below are skipped.
            foreach (ICharacteristic characteristic in characteristics)
            {
                if (SecureDFUPacket.Matches(characteristic))
                {
                    _log.Trace("SecureDFUPacket.Matches(characteristic)");
                    DfuPacketCharacteristic = new SecureDFUPacket(characteristic, _logProvider);
                }
                else if (SecureDFUControlPoint.Matches(characteristic))
                {
                    _log.Trace("SecureDFUControlPoint.Matches(characteristic)");
                    DfuControlPointCharacteristic = new SecureDFUControlPoint(characteristic, _logProvider);
                }
                else if (ButtonlessDFU.Matches(characteristic))
                {
                    _log.Trace("ButtonlessDFU.Matches(characteristic)");
                    ButtonlessDfuCharacteristic = new ButtonlessDFU(characteristic, _logProvider);
                    success();
                    return;
                }
            }

            // Checks run in order (control point present, packet present, control point with Write
            // and Notify), and only the first failure is reported.
            if (DfuControlPointCharacteristic == null)
            {
                _log.Error("DFU Control Point characteristics not found");
                report(DFUError.DeviceNotSupported, "DFU Control Point characteristic not found");
                return;
            }

            if (DfuPacketCharacteristic == null)
            {
                _log.Error("DFU Packet characteristics not found");
                report(DFUError.DeviceNotSupported, "DFU Packet characteristic not found");
                return;
            }

            if (!DfuControlPointCharacteristic.Valid)
            {
                _log.Error("DFU Control Point characteristics must have Write and Notify properties");
                report(DFUError.DeviceNotSupported, "DFU Control Point characteristic does not have the Write and Notify properties");
                return;
            }
            
            success();
        }

        /* Buttonless */

        internal static bool ExperimentalMatches(IService experimentalService)
        {
            return experimentalService.Id.Equals(ExperimentalButtonlessDfuUUID);
        }

        internal bool IsInApplicationMode()
        {
            return ButtonlessDfuCharacteristic != null;
        }

        /// <summary>
        /// False when no buttonless characteristic was found.
        /// </summary>
        internal bool NewAddressExpected => ButtonlessDfuCharacteristic?.NewAddressExpected ?? false;

        private void EnterBootloader(ErrorCallback report, Callback success)
        {
            // With no buttonless characteristic, nothing is sent and neither callback runs.
            ButtonlessDfuCharacteristic?.Send(new Characteristics.ButtonlessDFURequest(Characteristics.ButtonlessDFURequestType.EnterBootloader, null), success, report);
        }

        internal void JumpToBootloaderMode(bool rename, ErrorCallback report, Callback success)
        {
            if (!Aborted)
            {
                if (rename && ButtonlessDfuCharacteristic.MaySupportSettingName)
                {
                    var random = new Random();
                    // random.Next(100000) gives 0 to 99999, padded to five digits, so 42 becomes
                    // "Dfu00042".
                    var name = $"Dfu{random.Next(100000):D05}";
                    _log.Trace("Trying setting bootloader name to " + name);

                    ButtonlessDfuCharacteristic.Send(new ButtonlessDFURequest(ButtonlessDFURequestType.Set, name), delegate ()
                    {
                        // The new name is recorded on the target peripheral before the bootloader
                        // request is sent.
                        this.TargetPeripheral.BootloaderName = name;
                        _log.Info("Bootloader name changed successfully to " + name);
                        this.EnterBootloader(report, success);
                    }, delegate (DFUError error, string s)
                    {
                        // A target that rejects the Set op code still enters the bootloader under
                        // its old name. Any other error ends the jump through report.
                        if (error == DFUError.RemoteButtonlessDFUOpCodeNotSupported)
                        {
                            _log.Warn("Setting bootloader name not supported");
                            this.EnterBootloader(report, success);
                        }
                        else
                        {
                            report(error, s);
                            _log.Warn("Something went wrong whle setting bootloader Name");
                        }
                    });
                }
                else this.EnterBootloader(report, success);
            }
            else SendReset(report);
        }
    }
}
