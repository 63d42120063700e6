/*
 * Decodes a Secure DFU control point reply into its opcode, request opcode and result code.
 * Depending on the request, it also reads the object size, offset, CRC or extended error. Byte 0
 * must be the response opcode, byte 1 echoes the request and byte 2 is the result. Later bytes are
 * read only for successful checksum and object info requests and for extended errors; every other
 * case sets the numeric fields to zero. Description builds a log text from the same fields.
 */
using System;
using System.Globalization;
using System.Linq;

namespace selmelia.Dfu.SecureDFU.Models {
    internal struct SecureDFUResponse {
        internal SecureDFUOpCode? OpCode;
        internal SecureDFUOpCode? RequestOpCode;
        internal SecureDFUResultCode? Status;
        internal uint? MaxSize;
        internal uint? Offset;
        internal uint? Crc;
        internal SecureDFUExtendedErrorCode? Error;

        /// <summary>
        /// Needs at least three bytes. The fields are filled before the final check, which throws
        /// ArgumentException for a reply that does not start with the response opcode.
        /// </summary>
        internal SecureDFUResponse(byte[] data) {
            byte opCode = data[0];
            byte requestOpCode = data[1];
            byte status = data[2];

            try {
                this.OpCode = (SecureDFUOpCode) opCode;
            } catch {
                this.OpCode = null;
            }

            try {
                this.RequestOpCode = (SecureDFUOpCode) requestOpCode;
            } catch {
                this.RequestOpCode = null;
            }

            try {
                this.Status = (SecureDFUResultCode) status;
            } catch {
                this.Status = null;
            }

            switch (this.Status) {
                case SecureDFUResultCode.Success: {
                    switch (this.RequestOpCode) {
                        // A checksum reply holds the offset in bytes 3–6 and the CRC in bytes
                        // 7–10. Each value is read by BitConverter in the machine's byte order,
                        // and a reply too short for either value makes ToUInt32 throw.
                        case SecureDFUOpCode.CalculateChecksum: {
                            var offset = BitConverter.ToUInt32(data.Skip(3).Take(4).ToArray(), 0);
                            var crc = BitConverter.ToUInt32(data.Skip(7).Take(4).ToArray(), 0);
                            this.MaxSize = 0;
                            this.Offset = offset;
                            this.Crc = crc;
                            this.Error = null;
                            break;
                        }
                        case SecureDFUOpCode.ReadObjectInfo: {
                            // An object info reply holds the max size in bytes 3–6, the offset in
                            // bytes 7–10 and the CRC in bytes 11–14, so it needs 15 bytes in all.
                            var maxSize = BitConverter.ToUInt32(data.Skip(3).Take(4).ToArray(), 0);
                            var offset = BitConverter.ToUInt32(data.Skip(7).Take(4).ToArray(), 0);
                            var crc = BitConverter.ToUInt32(data.Skip(11).Take(4).ToArray(), 0);
                            this.MaxSize = maxSize;
                            this.Offset = offset;
                            this.Crc = crc;
                            this.Error = null;
                            break;
                        }
                        default: {
                            this.MaxSize = 0;
                            this.Offset = 0;
                            this.Crc = 0;
                            this.Error = null;
                            break;
                        }
                    }

                    break;
                }
                case SecureDFUResultCode.ExtendedError: {
                    // The extended error code is the fourth byte. Offset, CRC and max size are
                    // zero in this case.
                    var extendedErrorCode = data[3];
                    this.MaxSize = 0;
                    this.Offset = 0;
                    this.Crc = 0;
                    this.Error = (SecureDFUExtendedErrorCode) extendedErrorCode;
                    break;
                }
                default: {
                    this.MaxSize = 0;
                    this.Offset = 0;
                    this.Crc = 0;
                    this.Error = null;
                    break;
                }
            }

            // Runs after parsing, so a reply with a bad first byte still costs the field decoding
            // before it is rejected.
            if (this.OpCode != SecureDFUOpCode.ResponseCode || this.RequestOpCode == null ||
                this.Status == null) {
                throw new ArgumentException();
            }
        }

        internal string Description {
            get {
                switch (Status) {
                    case SecureDFUResultCode.Success: {
                        switch (RequestOpCode) {
                            case SecureDFUOpCode.CalculateChecksum:
                                return string.Format(CultureInfo.InvariantCulture,
                                    "Checksum (Offset = {0}, CRC = {1})", Offset, Crc);
                            case SecureDFUOpCode.ReadObjectInfo:
                                // A max size above 1024 is labelled a data object and anything
                                // smaller a command object; for example, 4096 gives "Data" and 256
                                // gives "Command".
                                return string.Format(CultureInfo.InvariantCulture,
                                    "{0} object info (Max size = {1}), Offset = {2}, CRC = {3})",
                                    MaxSize > 1024 ? "Data" : "Command", MaxSize, Offset, Crc);
                        }

                        // A success reply to any other request falls through to the generic text
                        // below.
                        break;
                    }
                    case SecureDFUResultCode.ExtendedError when Error != null: {
                        return string.Format(CultureInfo.InvariantCulture,
                            "Response (Op Code = {0}, Status = {1}, Extended Error {2})", RequestOpCode, Status, Error);
                    }
                    case SecureDFUResultCode.ExtendedError: {
                        return string.Format(CultureInfo.InvariantCulture,
                            "Response (Op Code = {0}, Status = {1}, Unsupported Extended Error value)", RequestOpCode, Status);
                    }
                }

                return string.Format(CultureInfo.InvariantCulture, "Response (Op Code = {0}, Status = {1})", RequestOpCode, Status);
            }
        }
    }
}
