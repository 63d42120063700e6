/*
 * Wraps the Secure DFU control point characteristic: requests are written to it, and the device's
 * notifications come back through CharacteristicOnValueUpdated. The Send overloads and
 * WaitUntilUploadComplete only store callbacks in fields, and the notification handler later picks
 * which stored callback to call. Each request must therefore set its callbacks before its reply
 * arrives. EnableNotifications has to run first because it subscribes the handler. While Proceed
 * is set, notifications are first read as packet receipt offsets.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using selmelia.Dfu.Types;
using selmelia.Dfu.SecureDFU.Models;
using selmelia.Dfu.SecureDFU.Services;
using MvvmCross.Logging;

namespace selmelia.Dfu.SecureDFU.Characteristics
{
    internal class SecureDFUControlPoint
    {
        private ICharacteristic Characteristic;
        private static Guid UUID = Guid.Parse("8EC90001-F315-4F60-9FB8-838830DAEA50");
        private Callback Success;
        private SecureDFUResponseCallback Response;
        private ProgressCallback Proceed;
        private ErrorCallback Report;
        private readonly IMvxLog _log;
        /// <summary>
        /// True only when the characteristic has both the Write and Notify flags, since HasFlag
        /// with a combined value requires every bit.
        /// </summary>
        internal bool Valid => Characteristic.Properties.HasFlag(CharacteristicPropertyType.Write | CharacteristicPropertyType.Notify);
        internal SecureDFUControlPoint(ICharacteristic characteristic, IMvxLogProvider logProvider)
        {
            Characteristic = characteristic;
            _log = logProvider.GetLogFor<SecureDFUControlPoint>();
        }
        internal static bool Matches(ICharacteristic characteristic) => characteristic.Id.Equals(UUID);
        /// <summary>
        /// Clearing Proceed ends upload mode, so later notifications are parsed only as request
        /// responses.
        /// </summary>
        internal void PeripheralDidReceiveObject() => Proceed = null;

        internal async Task EnableNotifications(Callback success, ErrorCallback report)
        {
            _log.Trace($"Enabling notifications for {Characteristic.Id.ToString()}...");
            _log.Debug($"Start updates async for {Characteristic.Id.ToString()}");
            try
            {
                // The handler is attached before updates start, so a notification that arrives
                // right after enabling is not missed.
                Characteristic.ValueUpdated += CharacteristicOnValueUpdated;
                await Characteristic.StartUpdatesAsync();
                success();
            }
            catch (Exception e)
            {
                report(DFUError.EnablingControlPointFailed, $"Enabling notifications failed: {e}");
            }
        }



        internal delegate void SecureDFUResponseCallback(SecureDFUResponse response);
        /// <summary>
        /// The success callback runs later from the notification handler when a matching successful
        /// response arrives, not when the write completes.
        /// </summary>
        internal async Task Send(SecureDFURequest request, Callback success, ErrorCallback report)
        {
            Success = success;
            Report = report;
            _log.Trace(request.Description ?? "");
            _log.Trace($"Writing to characteristic {Characteristic.Id.ToString()}...");
            _log.Debug($"Peripheral write value: 0x{BitConverter.ToString(request.Data)}, for {Characteristic.Id.ToString()}");
            //Avoids race conditions
            await Task.Delay(TimeSpan.FromMilliseconds(10));
            if (!await Characteristic.WriteAsync(request.Data))
            {
                report(Types.DFUError.WritingCharacteristicFailed, "");
            }
        }
        /// <summary>
        /// The stored Response callback is invoked only for successful CalculateChecksum or
        /// ReadObjectInfo responses, so this overload serves requests with those opcodes.
        /// </summary>
        internal async void Send(SecureDFURequest request, SecureDFUResponseCallback response, ErrorCallback report)
        {
            Response = response;
            Report = report;
            _log.Trace(request.Description ?? "");
            _log.Trace($"Writing to characteristic {Characteristic.Id.ToString()}...");
            _log.Debug($"peripheral.writeValue(0x{BitConverter.ToString(request.Data)}, for: {Characteristic.Id.ToString()}, type: .withResponse)");
            //Avoids race conditions
            await Task.Delay(TimeSpan.FromMilliseconds(10));
            if (!await Characteristic.WriteAsync(request.Data))
            {
                Report?.Invoke(DFUError.WritingCharacteristicFailed, "Writing to characteristic failed");
            }
        }

        /// <summary>
        /// Writes nothing. It arms the handler so that packet receipt notifications during the
        /// upload call proceed with the device's reported offset.
        /// </summary>
        internal void WaitUntilUploadComplete(Callback success, ProgressCallback proceed, ErrorCallback report)
        {
            Success = success;
            Proceed = proceed;
            Report = report;
            _log.Info("Uploading firmware...");
            _log.Trace("Sending firmware to DFU Packet characteristic...");
        }

        private void CharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            if (!e.Characteristic.Id.Equals(UUID))
                return;
            if (Proceed != null)
            {
                // If the value cannot be parsed as a packet receipt notification, the exception is
                // swallowed and the value is parsed as an ordinary response instead.
                try
                {
                    var packetReceiptNotification = new SecureDFUPacketReceiptNotification(e.Characteristic.Value);
                    Proceed?.Invoke(packetReceiptNotification.Offset);
                    return;
                }
                catch
                {
                }
            }
            _log.Info($"Notification received from {Characteristic.Id.ToString()}, value (0x): {BitConverter.ToString(Characteristic.Value)}");
            try
            {
                var response = new SecureDFUResponse(e.Characteristic.Value);
                if (response.Status == SecureDFUResultCode.Success)
                {
                    // Only these two opcodes return data the caller needs, so they go to Response.
                    // Every other successful reply calls Success.
                    if (response.RequestOpCode == SecureDFUOpCode.CalculateChecksum || response.RequestOpCode == SecureDFUOpCode.ReadObjectInfo)
                    {
                        _log.Info($"{response.Description} received");
                        Response?.Invoke(response);
                    }
                    else
                    {
                        _log.Info($"{response.Description} received");
                        Success?.Invoke();
                    }
                }
                else
                {
                    _log.Error($"Error {response.Description}");
                    _log.Error($"Error {(int?)response.Error}");
                    try
                    {
                        // Non-success status codes map into DFUError by adding 10, so a status of
                        // 3 becomes error value 13.
                        var err = (DFUError)((int) response.Status + 10);
                        _log.Error($"DFU Error: {err}");
                        Report(err, "");
                    }
                    catch(Exception ex)
                    {
                        _log.Error("");
                        throw ex;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception while parsing or dispatching, including the one rethrown from the
                // error branch, ends here and is reported as UnsupportedResponse.
                _log.Error($"Unknown response received: 0x{BitConverter.ToString(Characteristic.Value)}", ex);
                Report?.Invoke(DFUError.UnsupportedResponse, "Unsupported response received");
            }
        }
    }
}
