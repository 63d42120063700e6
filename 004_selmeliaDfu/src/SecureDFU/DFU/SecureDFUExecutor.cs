/*
 * Runs a Secure DFU upload as a chain of peripheral callbacks, where each delegate method reacts
 * to the device's last answer and issues the next request. The init packet goes first as a command
 * object, which is checked by CRC and executed. The firmware is then split into ranges no larger
 * than the maximum object size the device reports, and each range is created, sent, checksummed
 * and executed in turn. Offsets and CRCs reported by the device let either stage resume from bytes
 * the device already holds. _initPacketSent and _currentRangeIdx tell shared callbacks such as
 * PeripheralDidSetPRNValue and PeripheralDidSendChecksum which stage they are serving, and
 * _retryCount limits consecutive CRC failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Force.Crc32;
using selmelia.Dfu.GenericDFU;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.SecureDFU.Peripheral;
using selmelia.Dfu.SecureDFU.Services;
using selmelia.Dfu.Types;
using selmelia.Dfu.Utilities;
using MvvmCross.Logging;

namespace selmelia.Dfu.SecureDFU.DFU {
    public sealed class SecureDFUExecutor : DFUExecutor, ISecureDFUPeripheralDelegate {
        internal override DFUServiceInitiator Initiator { get; set; }
        /// <summary>
        /// The number of attempts allowed per CRC check before the upload fails. CrcOk restores
        /// this count after each match.
        /// </summary>
        private readonly int _maxRetryCount = 3;

        /// <summary>
        /// Byte ranges of Firmware.Data, one for each data object. The field stays null until the
        /// first data object info arrives.
        /// </summary>
        private selmelia.Dfu.Utilities.Range<int>[] _firmwareRanges;
        private int _currentRangeIdx;

        private uint _maxLen;
        private uint _offset;

        private uint _crc;
        private bool _initPacketSent;
        private bool _firmwareSent;
        private DateTime _uploadStartTime;

        private int _retryCount;

        private readonly IMvxLog _log;

        private SecureDFUPeripheral Peripheral {
            get => BasePeripheral as SecureDFUPeripheral;
            set => BasePeripheral = value;
        }

        public SecureDFUExecutor(DFUServiceInitiator initiator, MvvmCross.Logging.IMvxLogProvider logProvider) : base(initiator) {
            this.Initiator = initiator;
            this.Firmware = initiator.File;
            this.Peripheral = new SecureDFUPeripheral(Initiator, logProvider);
            _log = logProvider.GetLogFor<SecureDFUExecutor>();
            _retryCount = _maxRetryCount;
        }

        /// <summary>
        /// Clears the stored error and registers this executor as the delegate before starting, so
        /// the peripheral's answers come back through the methods below.
        /// </summary>
        public override void Start() {
            _error = (null, null);
            Peripheral.Delegate = this;
            Peripheral.Start();
        }

        #region SecureDfoPeripheralDelegate

        public override void PeripheralDidBecomeReady() {
            // Fails early when the device demands an init packet that the firmware file lacks.
            if (Firmware.InitPacket == null && Peripheral.IsInitPacketRequired()) {
                Error(DFUError.ExtendedInitPacketRequired,
                    "The init packet is required by the target device");
                return;
            }

            // Resetting here makes the next data object info compute the ranges again, and
            // restarts the sequence from the init packet.
            this.ResetFirmwareRanges();
            Delegate?.DfuStateDidChange(DFUState.Starting);

            Peripheral.EnableControlPoint();
        }

        public void PeripheralDidEnableControlPoint() {
            // A device still in application mode is sent to the bootloader first. Otherwise the
            // upload starts by asking for the state of the command object.
            if (Peripheral.IsInApplicationMode(Initiator.ForceDfu)) {
                Delegate?.DfuStateDidChange(DFUState.EnablingDfuMode);
                Peripheral.JumpToBootloader();
            } else {
                Peripheral.ReadCommandObjectInfo();
            }
        }

        public void PeripheralDidSendCommandObjectInfo(uint maxLen, uint offset, uint crc) {
            _maxLen = maxLen;
            _offset = offset;
            _crc = crc;

            // The offset and CRC describe how much of an init packet the device already holds. If
            // the CRC matches and the offset is below the packet length, only the rest is sent,
            // because SetPRNValue(0) leads to SendInitPacket(_offset). If the whole packet
            // matches, it is executed at once. On a mismatch, which includes an offset beyond the
            // packet, a new command object is created.
            if (offset > 0) {
                if (VerifyCRC(Firmware.InitPacket, offset, crc)) {
                    if (offset < (uint) Firmware.InitPacket.Length) {
                        _log.Info("Resuming sending Init packet...");
                        Peripheral.SetPRNValue(0);
                    } else {
                        _log.Info("Received CRC match Init packet");
                        Peripheral.SendExecuteCommand(false);
                    }
                } else {
                    // Invalid CRC. The init packet will be sent from the start.
                    _offset = 0;
                    _crc = 0;
                    Peripheral.CreateCommandObject((uint) Firmware.InitPacket.Length);
                }

                return;
            }

            Peripheral.CreateCommandObject((uint) Firmware.InitPacket.Length);
        }

        public void PeripheralDidCreateCommandObject() {
            // Packet receipt notifications are turned off for the init packet, and the follow-up
            // callback sends it.
            Peripheral.SetPRNValue(0);
        }

        public void PeripheralDidSetPRNValue() {
            // Serves both stages. Before the init packet is executed, it sends that packet from
            // _offset. Afterwards it continues the current data range from _offset; when that
            // offset equals the range start, SendDataObject creates the object first.
            if (!_initPacketSent) {
                SendInitPacket(_offset);
            } else {
                SendDataObject(_currentRangeIdx, _offset);
            }
        }

        public void PeripheralDidReceiveInitPacket() {
            _log.Info($"Command object sent (CRC = {Crc32Algorithm.Compute(Firmware.InitPacket):X08})");
            Peripheral.SendCalculateChecksumCommand();
        }

        /// <summary>
        /// Checks the device's offset and CRC against the bytes sent so far. A match restores the
        /// retry count and executes the object. A mismatch recreates the same object, until
        /// RetryOrReportCrcError gives up.
        /// </summary>
        public void PeripheralDidSendChecksum(uint offset, uint crc) {
            _crc = crc;
            _offset = offset;

            // Check CRC: for init packet and there are more data to be sent
            if (!_initPacketSent) {
                if (VerifyCRC(Firmware.InitPacket, (uint) Firmware.InitPacket.Length, crc)) {
                    // Init packet CRC is OK.
                    CrcOk();
                    Peripheral.SendExecuteCommand(false);
                } else {
                    if (RetryOrReportCrcError()) {
                        _offset = 0;
                        Peripheral.CreateCommandObject((uint) Firmware.InitPacket.Length);
                    }
                }
            } else {
                if (VerifyCRC(Firmware.Data, offset, crc)) {
                    // Data object CRC is OK
                    CrcOk();
                    // True only when the device holds every firmware byte, so the execute command
                    // marks the last object.
                    _firmwareSent = (offset == Firmware.Data.Length);
                    Peripheral.SendExecuteCommand(_firmwareSent);
                } else {
                    if (RetryOrReportCrcError()) {
                        CreateDataObject(_currentRangeIdx);
                    }
                }
            }
        }

        public void PeripheralDidExecuteObject() {
            // Once the init packet executes, the data stage begins by reading the data object
            // info. After each data object executes, the next range is created until the whole
            // firmware has been sent.
            if (!_initPacketSent) {
                _log.Info("Command object executed");
                _initPacketSent = true;
                Peripheral.ReadDataObjectInfo();
            } else {
                _log.Info("Data object executed");
                if (!_firmwareSent) {
                    _currentRangeIdx++;
                    CreateDataObject(_currentRangeIdx);
                } else {
                    // Measured from ResetFirmwareRanges, so the time includes the init packet
                    // stage.
                    var completedTime = DateTime.Now - _uploadStartTime;
                    _log.Info($"Upload completed in {completedTime.TotalSeconds} seconds");

                    Delegate?.DfuStateDidChange(DFUState.Disconnecting);
                }
            }
        }

        public void PeripheralDidSendDataObjectInfo(uint maxLen, uint offset, uint crc) {
            _maxLen = maxLen;
            _offset = offset;
            _crc = crc;

            // The ranges are computed only once per upload, using the maximum size from the first
            // data object info.
            if (_firmwareRanges == null) {
                _firmwareRanges = CalculateFirmwareRanges((int) maxLen);

                _currentRangeIdx = 0;
            }

            Delegate?.DfuStateDidChange(DFUState.Uploading);

            // The device already holds data, so the code finds the range that contains the offset
            // and checks the CRC of every byte up to that offset.
            if (offset > 0) {
                _currentRangeIdx = 0;
                // Leaves _currentRangeIdx at the first range containing the offset, or at the
                // range count if no range contains it.
                foreach (var range in _firmwareRanges) {
                    if (range.ContainsValue((int)offset)) {
                        break;
                    }
                    _currentRangeIdx++;
                }

                // Check CRC
                if (VerifyCRC(Firmware.Data, offset, crc)) {
                    _log.Info($"{offset} bytes of data sent before, CRC match");

                    // CRC of the object match
                    if (offset == Firmware.Data.Length) {
                        _firmwareSent = true;
                        Peripheral.SendExecuteCommand(_firmwareSent);
                    } else {
                        _log.Info("Resuming uploading firmware...");
                        if (Initiator.PacketReceiptNotificationParameter > 0) {
                            Peripheral.SetPRNValue(Initiator.PacketReceiptNotificationParameter);
                        } else {
                            SendDataObject(_currentRangeIdx, offset);
                        }
                    }
                } else {
                    // When the offset falls exactly on an object boundary, the index steps back by
                    // one, so the retry recreates the object before it.
                    if (offset % maxLen == 0) {
                        _currentRangeIdx--;
                    }
                    if (RetryOrReportCrcError()) {
                        CreateDataObject(_currentRangeIdx);
                    }
                }
            } else {
                // No data has been sent yet. With PRN enabled, the value is set first, and
                // PeripheralDidSetPRNValue then creates the first object through SendDataObject.
                if (Initiator.PacketReceiptNotificationParameter > 0) {
                    Peripheral.SetPRNValue(Initiator.PacketReceiptNotificationParameter);
                } else {
                    CreateDataObject(_currentRangeIdx);
                }
            }
        }

        public void PeripheralDidCreateDataObject() {
            _log.Info($"Data object {_currentRangeIdx + 1}/{_firmwareRanges.Length} created");
            SendDataObject(_currentRangeIdx);
        }

        public void PeripheralDidReceiveObject() {
            Peripheral.SendCalculateChecksumCommand();
        }

        #endregion

        #region Private

        private bool RetryOrReportCrcError() {
            // Decrements before testing. Starting from 3, the first two consecutive failures
            // retry, and the third reports CrcError and returns false.
            _retryCount--;
            if (_retryCount > 0) {
                _log.Warn("CRC does not match! Retrying...");
                return true;
            } else {
                _log.Error("CRC does not match!");
                Error(DFUError.CrcError, "Sending firmware failed");
                return false;
            }
        }

        private void CrcOk() {
            _retryCount = _maxRetryCount;
        }

        private void ResetFirmwareRanges() {
            _currentRangeIdx = 0;
            _firmwareRanges = null;
            _initPacketSent = false;
            _firmwareSent = false;
            _uploadStartTime = DateTime.Now;
        }

        /**
         * Splits the firmware data into ranges of at most maxLen bytes, each of them
         * sent later as a separate data object.
         */
        private Range<int>[] CalculateFirmwareRanges(int maxLen) {
            // Every range spans maxLen bytes except the last, which takes the remainder. For 10000
            // bytes and maxLen 4096, the Minimum–Maximum pairs are 0–4096, 4096–8192 and
            // 8192–10000. Empty data gives an empty array.
            var bytesToSend = Firmware.Data.Length;
            var ranges = new List<Range<int>>();

            var rangeIdx = 0;
            // We upload the file in chunks of maxLen bytes
            while (bytesToSend > 0) {
                Range<int> rangeValue;
                if (bytesToSend > maxLen) {
                    bytesToSend -= maxLen;
                    rangeValue = new Range<int> {Minimum = rangeIdx * maxLen, Maximum = maxLen + rangeIdx * maxLen};
                } else {
                    rangeValue = new Range<int> {Minimum = rangeIdx * maxLen, Maximum = bytesToSend + rangeIdx * maxLen};
                    bytesToSend = 0;
                }

                ranges.Add(rangeValue);

                rangeIdx++;
            }            

            return ranges.ToArray();
        }

        private bool VerifyCRC(byte[] data, uint offset, uint crc) {
            // An offset beyond the data cannot match. Otherwise the CRC-32 of the first offset
            // bytes is compared with the device's CRC; offset 0 compares the CRC of zero bytes.
            if (offset > data.Length) {
                return false;
            }

            return Crc32Algorithm.Compute(data.Take((int) offset).ToArray()) == crc;
        }

        /**
         * Sends the Init packet, skipping the bytes that were already sent before.
         *
         * @param offset the number of bytes that were already sent before
         */
        private void SendInitPacket(uint offset) {
            var packetLength = Firmware.InitPacket.Length;
            // For a 140-byte packet and offset 60, the last 80 bytes are sent.
            var dataToSend = Firmware.InitPacket.Skip((int)offset).Take(packetLength - (int) offset).ToArray();

            Peripheral.SendInitPacket(dataToSend);
        }

        /**
         * Creates new data object with the size of the given firmware range.
         *
         * @param rangeIdx the index of the firmware range
         */
        private void CreateDataObject(int rangeIdx) {
            var range = _firmwareRanges[rangeIdx];

            // The object size is Maximum − Minimum of the range.
            Peripheral.CreateDataObject((uint) (range.Maximum - range.Minimum));
        }

        /**
         * Sends the bytes of the given firmware range as single data object.
         *
         * @param resumeOffset the number of bytes already sent, the sending resumes from there.
         */
        private void SendDataObject(int rangeIdx, uint? resumeOffset = null) {
            var range = _firmwareRanges[rangeIdx];

            // Without resumeOffset, the whole range is sent. If resumeOffset equals the range
            // start, none of this object exists on the device yet, so the object is created and is
            // then sent from PeripheralDidCreateDataObject.
            if (resumeOffset != null) {
                if (range.Minimum == resumeOffset) {
                    CreateDataObject(rangeIdx);
                    return;
                }

                // This works out to the bytes left in the range, Maximum − _offset. For range
                // 4096–8192 and offset 5000, that is 3192, which gives the new range 5000–8192.
                var length = range.Minimum + (range.Maximum - range.Minimum) - (int) _offset;

                range = new Range<int> {Minimum = (int) resumeOffset.Value, Maximum = length + (int) resumeOffset.Value};
            }

            Peripheral.SendNextObject(range, Firmware, ProgressDelegate);
        }
        #endregion
    }
}
