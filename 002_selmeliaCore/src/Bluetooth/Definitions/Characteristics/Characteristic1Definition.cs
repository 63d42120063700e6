/*
 * Reads and edits fields of one BLE characteristic's byte value at fixed offsets. These are a box
 * id at bytes 0 to 2, an alarm flag at byte 3, a version at bytes 4 to 6, an online flag at byte
 * 7, a shutdown marker at byte 19, and two seven-byte phone numbers starting at bytes 6 and 13.
 * Setters write into the array returned by characteristic.Value and return that same array for the
 * caller to write back. Most methods run CheckCharacteristic first.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Linq;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    public class Characteristic1Definition : CharacteristicDefinition
    {
        public Characteristic1Definition() : base(BleCharacteristicOption.Characteristic1,
            new Guid("00000001-1212-efde-1523-785fef13d122"), false)
        {
        }

        public string GetBoxId(ICharacteristic characteristic)
        {
            try
            {
                CheckCharacteristic(characteristic);

                var part1 = characteristic.Value?.ReadByte(0) ?? throw new ArgumentNullException("Value");
                var part2 = characteristic.Value?.ReadShort(1) ?? throw new ArgumentNullException("Value");

                // Zero-padded to 3 and 5 digits, e.g. byte 7 and short 42 give "007-00042".
                return $"{part1:000}-{part2:00000}";
            }
            catch (Exception ex)
            {
                // Any exception from the check or the reads is logged as a warning and becomes a
                // null result instead of propagating.
                App.Log.WarnException(
                    $"Get box id failed (Value is {characteristic.Value?.Length}) (Reason: {ex.Message})", ex);
                return null;
            }
        }

        public bool GetAlarm(ICharacteristic characteristic)
        {
            CheckCharacteristic(characteristic);

            // Only 0xDD means enabled; any other byte, including the 0x11 written by SetAlarm,
            // reads as off.
            return characteristic.Value[3] == 0xDD;
        }

        public byte[] SetAlarm(ICharacteristic characteristic, bool enabled)
        {
            CheckCharacteristic(characteristic);

            var value = characteristic.Value;
            value[3] = (byte)(enabled ? 0xDD : 0x11);

            return value;
        }

        public string GetVersion(ICharacteristic characteristic)
        {
            var b1 = characteristic.Value.ReadByte(4) ?? throw new ArgumentNullException("Value");
            var b2 = characteristic.Value.ReadByte(5) ?? throw new ArgumentNullException("Value");
            var b3 = characteristic.Value.ReadByte(6) ?? throw new ArgumentNullException("Value");

            // A 255 in the third byte shows as 0, e.g. bytes 1, 2, 255 give "1.2.0".
            if (b3 == 255)
            {
                b3 = 0;
            }

            return $"{b1}.{b2}.{b3}";
        }

        public bool GetBoxOnlineStatus(ICharacteristic characteristic)
        {
            CheckCharacteristic(characteristic);

            var b = characteristic.Value.ReadByte(7) ?? throw new ArgumentNullException("Value");
            return b != 0;
        }

        public byte[] SetBoxOnlineStatus(ICharacteristic characteristic)
        {
            CheckCharacteristic(characteristic);

            var value = characteristic.Value;
            value[7] = 0x01;

            return value;
        }

        public byte[] SetShutdown(ICharacteristic characteristic)
        {
            CheckCharacteristic(characteristic);
            
            var value = characteristic.Value;
            value[19] = 0xCD;

            return value;
        }


        public string GetPhoneNumber1(ICharacteristic characteristic)
        {
            return GetPhoneNumber(characteristic, 6);
        }

        public byte[] SetPhoneNumber1(ICharacteristic characteristic, string phoneNumber)
        {
            return SetPhoneNumber(characteristic, phoneNumber, 6);
        }

        public string GetPhoneNumber2(ICharacteristic characteristic)
        {
            return GetPhoneNumber(characteristic, 13);
        }

        public byte[] SetPhoneNumber2(ICharacteristic characteristic, string phoneNumber)
        {
            return SetPhoneNumber(characteristic, phoneNumber, 13);
        }

        private byte[] SetPhoneNumber(ICharacteristic characteristic, string phoneNumber, int position)
        {
            CheckCharacteristic(characteristic);

            var value = characteristic.Value;
            byte[] numberBytes;

            // Parsing drops leading zeros, e.g. "0049123" is stored as 49123.
            if (ulong.TryParse(phoneNumber, out var number))
            {
                var bytes = BitConverter.GetBytes(number);

                // Puts the bytes most significant first so that dropping the first of the eight
                // leaves the low seven for the slot.
                if (BitConverter.IsLittleEndian)
                    bytes = bytes.Reverse().ToArray();

                numberBytes = bytes.Skip(1).ToArray();
            }
            else
            {
                // clear number
                numberBytes = Enumerable.Repeat((byte)255, 7).ToArray();   
            }

            // Either branch yields seven bytes written from position onward; unparseable input,
            // including null or empty, writes seven 0xFF bytes.
            for (var i = 0; i < numberBytes.Length; i++)
                value[i + position] = numberBytes[i];

            return value;
        }

        private string GetPhoneNumber(ICharacteristic characteristic, int position)
        {
            CheckCharacteristic(characteristic);

            var phoneNumber = characteristic.Value.Skip(position).Take(7).ToArray();

            // Seven 0xFF bytes mark an empty slot and give null.
            if (phoneNumber.All(b => b == 255))
                return null;

            // The two reversals put a zero byte in front, widening the seven bytes to the eight
            // that ReadUnsignedLong reads.
            phoneNumber = phoneNumber
                .Reverse()
                .Append((byte)0)
                .Reverse()
                .ToArray();

            var number = phoneNumber.ReadUnsignedLong(0);

            // The "00" prefix restores leading zeros that the parse in SetPhoneNumber dropped.
            return "00" + number;
        }
    }
}
