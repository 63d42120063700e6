using System;
using System.Linq;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using BleCharacteristic = Plugin.BLE.Characteristic;

namespace selmelia.Tests.Core
{
    /// <summary>A box in reach (Plugin.BLE stand-in), as the app finds it: its characteristics with values as a box sends them.</summary>
    public sealed class FakeBox
    {
        public const string Serial = "001-00042";
        /// <summary>
        /// Indexed by characteristic number; slots 0 and 3 stay null.
        /// </summary>
        public BleCharacteristic[] Characteristics { get; } = new BleCharacteristic[11];

        /// <summary>
        /// Writes each value big-endian into size bytes starting at offset at; bits above size
        /// bytes are dropped, and later fields overwrite earlier ones. Example: (1, 42, 2) gives
        /// bytes[1] = 0 and bytes[2] = 42, and (2, -100, 2) gives 0xFF, 0x9C.
        /// </summary>
        public static byte[] Bytes(int length, params (int At, int Value, int Size)[] fields)
        {
            var bytes = new byte[length];
            foreach (var (at, value, size) in fields)
                for (var i = 0; i < size; i++)
                    bytes[at + i] = (byte)(value >> (8 * (size - 1 - i)));
            return bytes;
        }

        public Device Device { get; private set; }

        /// <summary>The box in reach: its characteristics with values as a box sends them.</summary>
        public static FakeBox AddToAdapter()
        {
            // A fresh Guid on every call; the name is the hts_ prefix joined with Serial.
            var fake = new FakeBox { Device = new Device(Guid.NewGuid(), "hts_" + Serial) };
            var device = fake.Device;
            var service = device.AddService(new Guid("0000dcff-1212-efde-1523-785fef13d122"));
            // ids[n] is the first GUID group of characteristic n, so n = 5 gives 0000000b-1212-…;
            // entries 0 and 3 are never read.
            var ids = new[] { 0, 0x01, 0x02, 0, 0x04, 0x0b, 0x0c, 0x15, 0x16, 0x1f, 0x20 };
            for (var n = 1; n <= 10; n++)
                if (n != 3)
                    fake.Characteristics[n] = service.AddCharacteristic(new Guid($"{ids[n]:x8}-1212-efde-1523-785fef13d122"), CharacteristicPropertyType.Notify);
            // 1: id 001-00042, alarm on (0xDD), version 1.0.20
            fake.Characteristics[1].Value = Bytes(20, (0, 1, 1), (1, 42, 2), (3, 0xDD, 1), (4, 1, 1), (5, 0, 1), (6, 20, 1));
            // 2: sensor id slots: rpm, oil temperature+pressure, coolant, gps, lambda; the rest empty (FF FF FF)
            var ids2 = Enumerable.Repeat((byte)0xFF, 36).ToArray();
            // Each id goes big-endian into the three bytes at its slot offset; the 36 bytes hold
            // twelve such slots.
            foreach (var (slot, id) in new[] { (0, 262150), (3, 589830), (6, 851970), (21, 1179650), (24, 1572865) })
                Bytes(3, (0, id, 3)).CopyTo(ids2, slot);
            fake.Characteristics[2].Value = ids2;
            fake.Characteristics[4].Value = new byte[20];
            // Example: 10132 at offset 4 becomes 0x27, 0x94, since 39 × 256 + 148 = 10132.
            fake.Characteristics[5].Value = Bytes(12, (4, 10132, 2), (6, 2150, 2), (8, 4550, 2), (10, 31, 2));
            fake.Characteristics[6].Value = Bytes(10, (0, 370, 2), (2, 1380, 2), (4, 1000, 2), (6, 4, 1));
            fake.Characteristics[7].Value = new byte[6];
            fake.Characteristics[8].Value = Bytes(22, (0, 3500, 2), (2, 900, 2), (6, 850, 2));
            fake.Characteristics[9].Value = Bytes(19, (0, 100, 2), (2, -100, 2), (4, 0, 2), (12, 4546234, 3), (15, 428234, 3), (18, 88, 1));
            fake.Characteristics[10].Value = Bytes(4, (0, 2500, 3));
            ((Adapter)CrossBluetoothLE.Current.Adapter).AddDevice(device);
            return fake;
        }
    }
}
