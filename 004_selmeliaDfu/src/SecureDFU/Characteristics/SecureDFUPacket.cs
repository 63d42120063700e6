/*
 * Writes data to the Secure DFU packet characteristic in 20-byte chunks. SendInitPacket sends the
 * whole init packet, and SendNext sends one batch of firmware packets for the current object.
 * BytesSent tracks progress inside the current object across SendNext calls, and ResetCounters
 * zeroes it between objects. Progress percentages and transfer speeds go to the progress delegate.
 * The timing fields start with the first batch that has packets to send.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.SecureDFU.Models;
using selmelia.Dfu.SecureDFU.Services;
using selmelia.Dfu.Types;
using selmelia.Dfu.Utilities;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Dfu.SecureDFU.Characteristics
{
    public class SecureDFUPacket
    {
        private readonly uint _packetSize;
        private readonly ICharacteristic _characteristic;
        private static readonly Guid Uuid = Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50");
        /// <summary>
        /// Total firmware bytes at the last progress notification, used to compute the current
        /// speed since that notification.
        /// </summary>
        private uint _totalBytesSentSinceProgessNotification;
        /// <summary>
        /// Firmware offset where this session started, so the average speed counts only bytes sent
        /// in this session.
        /// </summary>
        private uint _totalBytesSentWhenDfuStarted;
        /// <summary>
        /// Last percentage reported. A new notification goes out only when the integer percentage
        /// rises.
        /// </summary>
        private uint _progress;
        private DateTime? _startTime;
        private DateTime? _lastTime;
        private IMvxLog _log;

        /// <summary>
        /// Firmware packets are written without response, so the characteristic must offer that
        /// property.
        /// </summary>
        internal bool Valid => _characteristic.Properties.HasFlag(CharacteristicPropertyType.WriteWithoutResponse);

        internal static bool Matches(ICharacteristic characteristic) => characteristic.Id.Equals(Uuid);

        /// <summary>
        /// Bytes of the current object already written, counted from byteRange.Minimum.
        /// </summary>
        internal uint BytesSent { get; private set; } = 0;

        internal SecureDFUPacket(ICharacteristic characteristic, IMvxLogProvider logProvider)
        {
            _log = logProvider.GetLogFor<SecureDFUPacket>();
            _characteristic = characteristic;
            _packetSize = 20;
        }

        /// <summary>
        /// Splits the init packet into 20 byte writes. A failed write reports an error and stops
        /// sending, without calling success.
        /// </summary>
        internal async void SendInitPacket(byte[] data, Callback success, ErrorCallback report)
        {
            var peripheral = _characteristic.Service.Device;

            var offset = 0;
            var bytesToSend = data.Length;

            // With 45 bytes this writes 20, 20, then 5. Because this is a do-while loop, empty
            // data still gets one zero-length write before success.
            do
            {
                var packetLength = Math.Min(bytesToSend, (int) _packetSize);
                var packet = data.Skip(offset).Take(packetLength).ToArray();

                _log.Trace($"Writing to characteristic {_characteristic.Id.ToString()}...");
                _log.Debug($"peripheral.writeValue(0x{BitConverter.ToString(packet)}, for: {_characteristic.Id.ToString()}, type: .withoutResponse)");
                //Avoids race conditions
                await Task.Delay(TimeSpan.FromMilliseconds(10));
                if (!await _characteristic.WriteAsync(packet))
                {
                    report(DFUError.FileInvalid, "INITPACKET FAILED");
                    return;
                }

                offset += packetLength;
                bytesToSend -= packetLength;

            } while (bytesToSend > 0);
            success();
        }
        internal async Task SendNext(ushort aPRNValue, Range<int> byteRange, DFUFirmware firmware, IDFUProgressDelegate progressDelegate, Callback success, ErrorCallback report)
        {
            // Slices the object as a half-open range: bytes from Minimum up to but not including
            // Maximum.
            var objectData = firmware.Data.Skip(byteRange.Minimum).Take(byteRange.Maximum - byteRange.Minimum).ToArray();
            uint objectSizeInBytes = (uint)objectData.Length;
            // Both counts round up to whole packets. For example, 4096 bytes is (4096 + 19) / 20 =
            // 205 packets, and 40 bytes sent means 2 packets done, leaving 203.
            uint objectSizeInPackets = (objectSizeInBytes + _packetSize - 1) / _packetSize;
            uint bytesSentInPackets = (BytesSent + _packetSize - 1) / _packetSize;
            uint packetsLeft = objectSizeInPackets - bytesSentInPackets;
            _log.Trace($"Object Size: {objectSizeInBytes}, Packets: {objectSizeInPackets}, Packets Sent: {bytesSentInPackets}, Packets left: {packetsLeft}");

            // At most one PRN interval of packets goes out per call, so PRN 12 with 203 left sends
            // 12. PRN 0 lifts the limit and sends everything left.
            uint packetsToSendNow = Math.Min((uint)aPRNValue, packetsLeft);
            if (aPRNValue == 0)
            {
                packetsToSendNow = packetsLeft;
            }
            _log.Trace($"Packets send now: {packetsToSendNow}");
            // Nothing is left in this object, so success is reported without writing.
            if (packetsToSendNow == 0)
            {
                success();
                return;
            }
            // The first batch that writes starts the timers, takes the object start as the
            // session's starting offset and reports 0 percent.
            if (_startTime == null)
            {
                _startTime = DateTime.Now;
                _lastTime = _startTime;
                _totalBytesSentWhenDfuStarted = (uint)byteRange.Minimum;
                _totalBytesSentSinceProgessNotification = _totalBytesSentWhenDfuStarted;

                progressDelegate?.DfuProgressDidChange(firmware.CurrentPart, firmware.Parts, 0, 0, 0);
            }
            var originalPacketsToSendNow = packetsToSendNow;

            //Avoids race conditions
            await Task.Delay(TimeSpan.FromMilliseconds(10));

            while (packetsToSendNow > 0)
            {
                // With PRN off and no write-without-response property, the loop exits whenever
                // part of the object has already been sent, so such a call writes at most one
                // packet.
                if (BytesSent > 0 && !_characteristic.Properties.HasFlag(CharacteristicPropertyType.WriteWithoutResponse) && aPRNValue <= 0)
                    break;
                uint bytesLeft = objectSizeInBytes - BytesSent;
                uint packetLength = Math.Min(bytesLeft, _packetSize);
                var packet = objectData.Skip((int)BytesSent).Take((int)packetLength).ToArray();

                var writeResult = await _characteristic.WriteAsync(packet);
                //Avoids race conditions
                await Task.Delay(TimeSpan.FromMilliseconds(10));


                if (!writeResult)
                {
                    _log.Warn($"Write result is false");
                    report(DFUError.FileInvalid, "PACKET FAILED");
                    return;
                }
                BytesSent += packetLength;
                packetsToSendNow--;
                var totalBytesSent = (uint)byteRange.Minimum + BytesSent;
                // Progress is an integer percent of the whole firmware, for example 2048 of 8192
                // bytes gives 25.
                var progress = totalBytesSent * 100 / (uint)firmware.Data.Length;

                if (progress > _progress && _lastTime != null && _startTime != null)
                {
                    var now = DateTime.Now;
                    // Current speed divides the bytes sent since the last notification by the
                    // seconds since it. Average speed measures from the session start instead.
                    var currentSpeedBytesPerSecond =
                        (totalBytesSent - _totalBytesSentSinceProgessNotification) /
                        (now - _lastTime).Value.TotalSeconds;
                    var avgSpeedBytesPerSecond = (totalBytesSent - _totalBytesSentWhenDfuStarted) /
                                                     (now - _startTime).Value.TotalSeconds;
                    _lastTime = now;
                    _totalBytesSentSinceProgessNotification = totalBytesSent;

                    progressDelegate?.DfuProgressDidChange(firmware.CurrentPart, firmware.Parts, (int)progress, currentSpeedBytesPerSecond,
                        avgSpeedBytesPerSecond);

                    _progress = progress;
                }


                _log.Trace($"Sent: {BytesSent} of {objectSizeInBytes} Bytes");

                if (BytesSent == objectSizeInBytes)
                {
                    // Success is called here only when PRN is off or this batch was shorter than
                    // the PRN interval. Otherwise this method does not invoke it.
                    if (aPRNValue == 0 || originalPacketsToSendNow < aPRNValue)
                    {
                        success();
                    }
                    else
                    {
                        Console.WriteLine("");
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the per-object count. SendNext slices relative to it, so a stale count would skip
        /// bytes of the next object.
        /// </summary>
        internal void ResetCounters() => BytesSent = 0;
    }
}
