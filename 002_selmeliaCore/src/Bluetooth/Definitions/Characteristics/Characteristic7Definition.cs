/*
 * Writes the current time into a characteristic value that the caller writes back to the device.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Enums;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    public class Characteristic7Definition : CharacteristicDefinition
    {
        public Characteristic7Definition() : base(BleCharacteristicOption.Characteristic7,
            new Guid("00000015-1212-efde-1523-785fef13d122"), false)
        {
        }

        public byte[] SetTime(ICharacteristic characteristic, DateTime dateTime)
        {
            CheckCharacteristic(characteristic);

            var value = characteristic.Value;
            // The current UTC time is taken as Unix seconds, cast to a 32-bit int and ordered most
            // significant byte first. It fills bytes 2 to 5, bytes 0 and 1 are zeroed, and all
            // other bytes keep their values.
            var utcTime = BitConverter.GetBytes((Int32)DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(utcTime);
            }

            value[0] = 0x00;
            value[1] = 0x00;
            value[2] = utcTime[0];
            value[3] = utcTime[1];
            value[4] = utcTime[2];
            value[5] = utcTime[3];

            return value;
        }
    }
}
