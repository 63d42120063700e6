/*
 * Parses the reply to a checksum request on the control point. It throws unless byte 0 is the
 * response op code, byte 1 is CalculateChecksum and byte 2 is Success. Then bytes 3–6 become
 * Offset and bytes 7–10 become Crc.
 */
using System;
using System.Linq;

namespace selmelia.Dfu.SecureDFU.Models
{
    struct SecureDFUPacketReceiptNotification
    {
        internal SecureDFUOpCode? OpCode;
        internal SecureDFUOpCode? RequestOpCode;
        internal SecureDFUResultCode? ResultCode;
        internal uint Offset;
        internal uint Crc;

        internal SecureDFUPacketReceiptNotification(byte[] data)
        {
            var opcode = data[0];
            var requestOpcode = data[1];
            var resultCode = data[2];
            OpCode = (SecureDFUOpCode)opcode;
            RequestOpCode = (SecureDFUOpCode)requestOpcode;
            ResultCode = (SecureDFUResultCode)resultCode;

            if (OpCode != SecureDFUOpCode.ResponseCode) { throw new Exception("OpCode != SecureDFUOpCode.ResponseCode"); }
            if (RequestOpCode != SecureDFUOpCode.CalculateChecksum) { throw new Exception("RequestOpCode != SecureDFUOpCode.CalculateChecksum"); }
            if (ResultCode != SecureDFUResultCode.Success) { throw new Exception("ResultCode != SecureDFUResultCode.Success"); }
            // Input shorter than 3 bytes throws IndexOutOfRangeException. Input shorter than 11
            // bytes leaves Take with fewer than 4 bytes, so BitConverter.ToUInt32 throws.
            Offset = BitConverter.ToUInt32(data.Skip(3).Take(4).ToArray(), 0);
            Crc = BitConverter.ToUInt32(data.Skip(7).Take(4).ToArray(), 0);
        }
    }
}
