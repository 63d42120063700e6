/*
 * Drives the buttonless DFU characteristic of a Bluetooth LE peripheral. It builds request bytes,
 * writes them, and parses the three-byte replies that arrive as notifications or indications.
 * ButtonlessDFURequest turns a request type and an optional name into the bytes that Send writes,
 * and ButtonlessDFUResponse validates each reply that CharacteristicOnValueUpdated receives.
 * Enable must run first: it subscribes to value updates and starts them, so that the outcome of a
 * later Send can arrive through the update handler. Each Enable or Send call replaces the stored
 * success and error callbacks, so a reply goes to whichever callbacks the latest call supplied.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;
using selmelia.Dfu.SecureDFU.Services;
using selmelia.Dfu.Types;

namespace selmelia.Dfu.SecureDFU.Characteristics {
    /// <summary>
    /// A request written to the buttonless characteristic. Value is read only for the Set type,
    /// where it is the name to encode.
    /// </summary>
    internal struct ButtonlessDFURequest {
        internal ButtonlessDFURequestType Type;
        internal string Value;

        internal ButtonlessDFURequest(ButtonlessDFURequestType type, string value = null) {
            this.Type = type;
            this.Value = value;
        }

        /// <summary>
        /// The bytes are rebuilt on every access, so each read of Data, including the one inside
        /// Description, returns a new array.
        /// </summary>
        internal byte[] Data => GetData();

        internal string Description => GetDescription();

        private string GetDescription() {
            return "Request: " + (Type == ButtonlessDFURequestType.EnterBootloader ? "Enter Bootloader" : "Set") + $"; Data: {BitConverter.ToString(Data)}; Value: {Value}";
        }

        /// <summary>
        /// Builds the write payload. EnterBootloader gives one opcode byte. Set gives the SetName
        /// opcode, then one length byte, then the UTF-8 bytes of Value, so "Ab" yields opcode,
        /// 0x02, 0x41, 0x62. Set needs a non-null Value because Encoding.GetBytes throws on null.
        /// Any other type yields null.
        /// </summary>
        private byte[] GetData() {
            switch (Type) {
                case ButtonlessDFURequestType.EnterBootloader:
                    return new byte[] {(byte)ButtonlessDFUOpCode.EnterBootloader};
                case ButtonlessDFURequestType.Set: {
                    var list = new List<byte> {(byte)ButtonlessDFUOpCode.SetName};
                    var values = System.Text.Encoding.UTF8.GetBytes(Value);
                    list.Add((byte) values.Length);
                    list.AddRange(values);

                    return list.ToArray();
                }
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// A parsed reply from the buttonless characteristic. Byte 0 must be the response opcode, byte
    /// 1 echoes the opcode of the request being answered, and byte 2 holds the result code.
    /// </summary>
    internal struct ButtonlessDFUResponse {
        internal ButtonlessDFUOpCode? OpCode;
        internal ButtonlessDFUOpCode? RequestOpCode;
        internal ButtonlessDFUResultCode? Status;

        /// <summary>
        /// Needs at least three bytes, otherwise the indexing throws. Any bytes after the third are
        /// ignored.
        /// </summary>
        internal ButtonlessDFUResponse(byte[] data) {
            byte opCode = data[0];
            byte requestOpCode = data[1];
            byte status = data[2];

            try {
                this.OpCode = (ButtonlessDFUOpCode) opCode;
            } catch (Exception) {
                this.OpCode = null;
            }

            try {
                this.RequestOpCode = (ButtonlessDFUOpCode) requestOpCode;
            } catch (Exception) {
                this.RequestOpCode = null;
            }

            try {
                this.Status = (ButtonlessDFUResultCode) status;
            } catch (Exception) {
                this.Status = null;
            }

            // Rejects a reply whose first byte is not the response opcode. The value-updated
            // handler catches this exception and reports it as an unsupported response.
            if (this.OpCode != ButtonlessDFUOpCode.ResponseCode || this.RequestOpCode == null || this.Status == null) {
                throw new ArgumentException();
            }
        }

        internal string Description => $"Response (Op Code = {RequestOpCode}, Status = {Status})";
    }

    internal class ButtonlessDFU {
        /// <summary>
        /// These are the three characteristic ids that Matches accepts. The experimental id also
        /// changes the result of Valid and NewAddressExpected, and the error offset used in the
        /// update handler.
        /// </summary>
        internal static Guid EXPERIMENTAL_UUID = Guid.Parse("8E400001-F315-4F60-9FB8-838830DAEA50");
        internal static Guid WITHOUT_BOND_SHARING_UUID = Guid.Parse("8EC90003-F315-4F60-9FB8-838830DAEA50");
        internal static Guid WITH_BOND_SHARING_UUID = Guid.Parse("8EC90004-F315-4F60-9FB8-838830DAEA50");

        /// <summary>
        /// Success and Report are set by the latest Enable or Send and are invoked later from the
        /// update handler, so the two steps share them.
        /// </summary>
        private ICharacteristic Characteristic;
        private Callback Success;
        private ErrorCallback Report;
        private readonly IMvxLog _log;

        /// <summary>
        /// Identifies a buttonless characteristic by its id alone, without checking its properties.
        /// </summary>
        internal static bool Matches(ICharacteristic characteristic) {
            var result = characteristic.Id.Equals(WITHOUT_BOND_SHARING_UUID) ||
                         characteristic.Id.Equals(WITH_BOND_SHARING_UUID) ||
                         characteristic.Id.Equals(EXPERIMENTAL_UUID);
            return result;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The result is true when the characteristic has both
        /// Write and Notify and is the experimental one, or when it has both Write and Indicate,
        /// whatever its id. HasFlag with a combined mask needs every bit of the mask to be set.
        /// </summary>
        internal bool Valid {
            get {
                var result = Characteristic.Properties.HasFlag(
                                 CharacteristicPropertyType.Write | CharacteristicPropertyType.Notify)
                             && Characteristic.Id.Equals(ButtonlessDFU.EXPERIMENTAL_UUID) ||
                             Characteristic.Properties.HasFlag(
                                 CharacteristicPropertyType.Write | CharacteristicPropertyType.Indicate);
                return result;
            }
        }

        /// <summary>
        /// True for the experimental id and the id without bond sharing. False for the bond-sharing
        /// id.
        /// </summary>
        internal bool NewAddressExpected {
            get {
                var result = Characteristic.Id.Equals(EXPERIMENTAL_UUID) ||
                             Characteristic.Id.Equals(WITHOUT_BOND_SHARING_UUID);
                return result;
            }
        }

        /// <summary>
        /// Only the id without bond sharing reports possible support for setting a name.
        /// </summary>
        internal bool MaySupportSettingName {
            get {
                var result = Characteristic.Id.Equals(WITHOUT_BOND_SHARING_UUID);
                return result;
            }
        }

        internal ButtonlessDFU(ICharacteristic characteristic, IMvxLogProvider logProvider) {
            this.Characteristic = characteristic;
            this._log = logProvider.GetLogFor<ButtonlessDFU>();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and the result reaches them only
        /// through success or report. The handler is attached before updates start, so a value that
        /// arrives right after enabling is still handled.
        /// </summary>
        internal async void Enable(Callback success, ErrorCallback report) {
            Success = success;
            Report = report;

            if (Characteristic.Properties.HasFlag(CharacteristicPropertyType.Indicate)) {
                _log.Trace($"Enabling indications for {Characteristic.Id.ToString()} (ButtonlessDFUCharacteristic)...");
            } else {
                _log.Trace($"Enabling notifications for {Characteristic.Id.ToString()} (ButtonlessDFUCharacteristic)...");
            }
            _log.Debug($"peripheral.setNotifyValue(true, for: {Characteristic.Id.ToString()}) (ButtonlessDFUCharacteristic)");
            Characteristic.ValueUpdated += CharacteristicOnValueUpdated;
            try {
                await Characteristic.StartUpdatesAsync();
                if (Characteristic.Properties.HasFlag(CharacteristicPropertyType.Indicate)) {
                    _log.Trace($"Indications enabled for {Characteristic.Id.ToString()}");
                    _log.Info($"Buttonless DFU indications enabled");
                } else {
                    _log.Trace($"Notifications enabled for {Characteristic.Id.ToString()}");
                    _log.Info($"Buttonless DFU notifications enabled");
                }

                // Here Success signals that updates are on. The same stored callback is reused
                // later for the replies to requests.
                Success?.Invoke();
            } catch (Exception e) {
                if (Characteristic.Properties.HasFlag(CharacteristicPropertyType.Indicate)) {
                    _log.Error($"Enabling indications failed");
                    System.Console.WriteLine(e + "   if ");
                    report(DFUError.EnablingControlPointFailed, $"Enabling indications failed: {e}");
                    
                } else {
                    _log.Error($"Enabling notifications failed");
                    System.Console.WriteLine(e + "   else ");
                    report(DFUError.EnablingControlPointFailed, $"Enabling notifications failed: {e}");
                    
                    
                }
            }
        }

        /// <summary>
        /// Success is not invoked after the write itself. It fires only when the peripheral answers
        /// with a success status through CharacteristicOnValueUpdated. A false result from
        /// WriteAsync and a thrown exception both go to Report.
        /// </summary>
        internal async void Send(ButtonlessDFURequest request, Callback success, ErrorCallback report) {
            Success = success;
            Report = report;
            _log.Trace(request.Description);
            _log.Trace($"Writing to characteristic {Characteristic.Id.ToString()}...");
            _log.Debug($"peripheral.writeValue(0x{BitConverter.ToString(request.Data)}, for: {Characteristic.Id.ToString()}, type: .withResponse)");

            try {
                // Waits 100 ms before every write.
                await Task.Delay(100);
                var result = await Characteristic.WriteAsync(request.Data);

                if (!result) {
                    Report?.Invoke(DFUError.WritingCharacteristicFailed, "Writing to characteristic failed");
                } else {
                    _log.Info($"Data written to {Characteristic.Id.ToString()}");
                }
            } catch (Exception e) {
                _log.Error($"Writing to characteristic failed");
                Report?.Invoke(DFUError.WritingCharacteristicFailed, $"Writing to characteristic failed: {e}");
            }
        }

        /// <summary>
        /// Decodes each value update from a matching characteristic into a ButtonlessDFUResponse
        /// and routes it to Success or Report. Updates from any other characteristic id are logged
        /// and dropped.
        /// </summary>
        private void CharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs e) {
            if (!ButtonlessDFU.Matches(e.Characteristic)) {
                _log.Warn("Buttonless DFU Characteristic did not match ");
                return;
            }

            if (e.Characteristic.Properties.HasFlag(CharacteristicPropertyType.Indicate)) {
                _log.Info($"Indication received from {Characteristic.Id.ToString()} (Buttonless), value (0x):{BitConverter.ToString(Characteristic.Value)}");
            } else {
                _log.Info($"Notification received from {Characteristic.Id.ToString()} (Buttonless), value (0x):{BitConverter.ToString(Characteristic.Value)}");
            }

            try {
                var response = new ButtonlessDFUResponse(e.Characteristic.Value);
                if (response.Status == ButtonlessDFUResultCode.Success) {
                    _log.Info($"{response.Description} received");
                    Success?.Invoke();
                } else {
                    _log.Error($"Error {response.Status}");
                    // Maps a failing result code to a DFUError by adding an offset: 9000 for the
                    // experimental characteristic and 30 otherwise. For example, status 4 on a
                    // non-experimental id gives DFUError value 34.
                    var offset = e.Characteristic.Id.Equals(EXPERIMENTAL_UUID) ? 9000 : 30;
                    try {
                        var error = (DFUError) ((int) response.Status.Value + offset);
                        Report?.Invoke(error, response.Description);
                    } catch (InvalidOperationException eInvalidOperationException) {
                        System.Console.WriteLine(eInvalidOperationException);
                        throw;
                    }
                }
            } catch (Exception exception) {
                // Reached for any exception raised while parsing or mapping, including a value
                // shorter than three bytes, the ArgumentException for a wrong first byte and the
                // rethrow above. Each of these is reported as UnsupportedResponse.
                _log.Error($"Unknown response received: 0x{BitConverter.ToString(Characteristic.Value)}");
                Report?.Invoke(DFUError.UnsupportedResponse, $"Unsupported response received: {BitConverter.ToString(e.Characteristic.Value)}; {exception}");
            }
        }
    }
}
