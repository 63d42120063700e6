/*
 * Turns one control-point request into the bytes written to the target and into a log line. Type
 * picks the byte layout. Value holds the object size for create requests or the
 * receipt-notification count, and is null for the rest. Description builds its text from Data, so
 * it throws for the same types and the same missing Value.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace selmelia.Dfu.SecureDFU.Models
{
    class SecureDFURequest
    {
        internal SecureDFURequestType Type;
        internal uint? Value;

        /// <summary>
        /// Keeps only the low byte of Value, so 300 becomes 44. Throws InvalidOperationException
        /// when Value is null.
        /// </summary>
        byte ByteValue => (byte)Value.Value;

        internal SecureDFURequest(SecureDFURequestType type, uint? value)
        {
            this.Type = type;
            this.Value = value;
        }

        /// <summary>
        /// A create request is the op code, the object type (0x01 command, 0x02 data) and then the
        /// size as 4 little-endian bytes. A 4096-byte data object gives CreateObject, 02, 00, 10,
        /// 00, 00.
        /// </summary>
        internal byte[] Data {
            get {
                List<byte> sizeBytes;
                switch (Type)
                {
                    case SecureDFURequestType.CreateDataObject:
                        // Value.Value throws when Value is null, so both create types need a size.
                        sizeBytes = BitConverter.GetBytes(Value.Value).ToList();
                        // GetBytes uses the machine's byte order, and reversing it on big-endian
                        // hosts keeps the output little-endian on every host.
                        if(!BitConverter.IsLittleEndian) { sizeBytes.Reverse(); }

                        var dataObjectRequest = new List<byte> { (byte)SecureDFUOpCode.CreateObject, 0x02 };
                        dataObjectRequest.AddRange(sizeBytes);
                        return dataObjectRequest.ToArray();
                    case SecureDFURequestType.CreateCommandObject:
                        sizeBytes = BitConverter.GetBytes(Value.Value).ToList();
                        if (!BitConverter.IsLittleEndian) { sizeBytes.Reverse(); }

                        var commandObjectRequest = new List<byte> { (byte)SecureDFUOpCode.CreateObject, 0x01 };
                        commandObjectRequest.AddRange(sizeBytes);
                        return commandObjectRequest.ToArray();
                    case SecureDFURequestType.ReadCommandObjectInfo:
                        return new byte[] { (byte)SecureDFUOpCode.ReadObjectInfo, 0x01 };
                    case SecureDFURequestType.ReadDataObjectInfo:
                        return new byte[] { (byte)SecureDFUOpCode.ReadObjectInfo, 0x02 };
                    case SecureDFURequestType.SetPacketReceiptNotification:
                        // The count goes through ByteValue, so only its low byte survives before
                        // being widened to 2 little-endian bytes. A value of 12 gives SetPRNValue,
                        // 0C, 00.
                        sizeBytes = BitConverter.GetBytes((UInt16)ByteValue).ToList();
                        if (!BitConverter.IsLittleEndian) { sizeBytes.Reverse(); }

                        var prnRequest = new List<byte> { (byte)SecureDFUOpCode.SetPRNValue };
                        prnRequest.AddRange(sizeBytes);
                        return prnRequest.ToArray();
                    case SecureDFURequestType.CalculateChecksumCommand:
                        return new byte[] { (byte)SecureDFUOpCode.CalculateChecksum };
                    case SecureDFURequestType.ExecuteCommand:
                        return new byte[] { (byte)SecureDFUOpCode.Execute };
                    // Any request type not listed has no encoding and throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Appends the hex of Data, such as 01-02-00-10-00-00. The op code numbers in the text are
        /// fixed literals, not read from SecureDFUOpCode.
        /// </summary>
        internal string Description
        {
            get
            {
                switch (Type) {
                    case SecureDFURequestType.CreateCommandObject:
                        return $"Create Command Object (Op Code = 1, Type = 1, Size: {Value}b) Data: {BitConverter.ToString(Data)}";
                    case SecureDFURequestType.CreateDataObject:
                        return $"Create Data Object (Op Code = 1, Type = 2, Size: {Value}b) Data: {BitConverter.ToString(Data)}";
                    case SecureDFURequestType.ReadCommandObjectInfo:
                        return $"Read Command Object Info (Op Code = 6, Type = 1) Data: {BitConverter.ToString(Data)}";
                    case SecureDFURequestType.ReadDataObjectInfo:
                        return $"Read Data Object Info (Op Code = 6, Type = 2) Data: {BitConverter.ToString(Data)}";
                    case SecureDFURequestType.SetPacketReceiptNotification:
                        return $"Packet Receipt Notif Req (Op Code = 2, Value = {Value})) Data: {BitConverter.ToString(Data)}";
                    case SecureDFURequestType.CalculateChecksumCommand:
                        return $"Calculate Checksum (Op Code = 3) Data: {BitConverter.ToString(Data)}";
                    case SecureDFURequestType.ExecuteCommand:
                        return $"Execute Object (Op Code = 4) Data: {BitConverter.ToString(Data)}";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
