/*
 * Reads fixed-width integers from byte arrays at a given offset, returning null instead of
 * throwing when the array is too short for the width. ReadShort, ReadUnsignedShort,
 * ReadUnsignedRpmBytes and ReadUnsignedLong copy the field into a scratch array and reverse it on
 * little-endian hosts before converting. ReadUnsigned3Bytes instead hands its bytes to Bytes2Int,
 * which assembles them in array order and sign-extends.
 */
using System;
using System.Linq;

namespace selmelia.Core.Extensions
{
    public static class BytesExtensions
    {
        public static byte? ReadByte(this byte[] bytes, int pos)
        {
            // A position at or past the end yields null; a 4-byte array returns null for pos 4.
            if (bytes.Length < pos + 1)
            {
                return null;
            }
            return bytes[pos];
        }

        public static short? ReadShort(this byte[] bytes, int startPos)
        {
            if (bytes.Length < startPos + 2)
            {
                return null;
            }
            byte[] dataBytes = new byte[2];
            Array.Copy(bytes, startPos, dataBytes, 0, 2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(dataBytes);
            // With or without the reversal, the first input byte ends up most significant: 0x01,
            // 0x02 reads as 258.
            return BitConverter.ToInt16(dataBytes, 0);
        }

        public static ushort? ReadUnsignedShort(this byte[] bytes, int startPos = 0)
        {
            if (bytes.Length < startPos + 2)
            {
                return null;
            }
            byte[] dataBytes = new byte[2];
            Array.Copy(bytes, startPos, dataBytes, 0, 2);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(dataBytes);
            return BitConverter.ToUInt16(dataBytes, 0);
        }

        public static ushort? ReadUnsignedRpmBytes(this byte[] bytes, int startPos = 0)
        {
            if (bytes.Length < startPos + 3)
            {
                return null;
            }
            byte[] dataBytes = new byte[3];
            Array.Copy(bytes, startPos, dataBytes, 0, 3);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(dataBytes);
            // On a little-endian host the reversal moves the first input byte to dataBytes[2], so
            // 0x00, 0x0B, 0xB8 becomes 0x000BB8 = 3000. The ushort cast keeps only the low 16 bits
            // of the 24-bit value.
            return (ushort)((dataBytes[0]) | (dataBytes[1] << 8) | (dataBytes[2] << 16));
        }

        public static int? ReadUnsigned3Bytes(this byte[] bytes, int startPos)
        {
            if (bytes.Length < startPos + 3)
            {
                return null;
            }
            byte[] dataBytes = new byte[3];
            Array.Copy(bytes, startPos, dataBytes, 0, 3);
            // No reversal here: Bytes2Int takes the bytes in array order, with the first byte
            // highest.
            return Bytes2Int(dataBytes[0], dataBytes[1], dataBytes[2]);
        }

        private static int Bytes2Int(byte b1, byte b2, byte b3)
        {
            int integer = 0;
            byte ff = 0xFF;

            // When the top bit of the first byte is set, the high byte is filled with 0xFF to
            // sign-extend. So 0xFF, 0xFF, 0xFE gives -2, while 0x7F, 0xFF, 0xFF gives 8388607.
            if ((b1 & 0x80) != 0) integer |= ff << 24;
            integer |= b1 << 16;
            integer |= b2 << 8;
            integer |= b3 << 0;

            return integer;
        }

        public static ulong? ReadUnsignedLong(this byte[] bytes, int startPos)
        {
            if (bytes.Length < startPos + 8)
            {
                return null;
            }
            byte[] dataBytes = new byte[8];
            Array.Copy(bytes, startPos, dataBytes, 0, 8);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(dataBytes);
            // Eight bytes read with the first most significant: seven zero bytes followed by 0x01
            // read as 1.
            return BitConverter.ToUInt64(dataBytes, 0);
        }
    }
}
