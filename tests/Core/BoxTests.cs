using System;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using Xunit;
using BleCharacteristic = Plugin.BLE.Characteristic;

namespace selmelia.Tests.Core
{
    /// <summary>A box in reach (Plugin.BLE stand-in) known to a vehicle, auto-connected as the app's start does.</summary>
    public sealed class FakeBox
    {
        public const string Serial = "001-00042";
        public BleCharacteristic[] Characteristics { get; } = new BleCharacteristic[11];
        public ISelmeliaBox Box { get; private set; }

        public static byte[] Bytes(int length, params (int At, int Value, int Size)[] fields)
        {
            var bytes = new byte[length];
            foreach (var (at, value, size) in fields)
                for (var i = 0; i < size; i++)
                    bytes[at + i] = (byte)(value >> (8 * (size - 1 - i)));
            return bytes;
        }

        public Device Device { get; private set; }

        public static async Task<FakeBox> ConnectAsync(CoreTestHost host)
        {
            await host.SetupAsync();
            var fake = AddToAdapter();
            var device = fake.Device;
            var repository = CoreTestHost.Resolve<IVehicleDataRepository>();
            var vehicle = new Vehicle { Name = "Bulli", Make = "VW", Model = "T2", Stroke = StrokeOption.Four, Cylinder = 4, Combustion = CombustionOption.Gasoline };
            using (var scope = CoreTestHost.Resolve<IDbContextScopeFactory>().Create())
            {
                vehicle.LastBox = new Box { SerialNumber = Serial, BluetoothDeviceId = device.Id, Name = device.Name, LastAccess = DateTime.UtcNow };
                await repository.AddVehicleAsync(vehicle);
                await scope.SaveChangesAsync();
            }
            Settings.CurrentVehicleId = vehicle.Id;

            var boxService = CoreTestHost.Resolve<ISelmeliaBoxService>();
            await boxService.InitializeAutoStart();
            for (var i = 0; i < 100 && !(boxService.CurrentBox?.IsConnected == true && boxService.CurrentBox.Sensors.Any(s => s.IsConnected)); i++)
                await Task.Delay(100);
            fake.Box = boxService.CurrentBox;
            Assert.True(fake.Box?.IsConnected, "box not connected");
            return fake;
        }

        /// <summary>The box in reach: its characteristics with values as a box sends them.</summary>
        public static FakeBox AddToAdapter()
        {
            var fake = new FakeBox { Device = new Device(Guid.NewGuid(), "hts_" + Serial) };
            var device = fake.Device;
            var service = device.AddService(new Guid("0000dcff-1212-efde-1523-785fef13d122"));
            var ids = new[] { 0, 0x01, 0x02, 0, 0x04, 0x0b, 0x0c, 0x15, 0x16, 0x1f, 0x20 };
            for (var n = 1; n <= 10; n++)
                if (n != 3)
                    fake.Characteristics[n] = service.AddCharacteristic(new Guid($"{ids[n]:x8}-1212-efde-1523-785fef13d122"), CharacteristicPropertyType.Notify);
            // 1: id 001-00042, alarm on (0xDD), version 1.0.20
            fake.Characteristics[1].Value = Bytes(20, (0, 1, 1), (1, 42, 2), (3, 0xDD, 1), (4, 1, 1), (5, 0, 1), (6, 20, 1));
            // 2: sensor id slots: rpm, oil temperature+pressure, coolant, gps, lambda; the rest empty (FF FF FF)
            var ids2 = Enumerable.Repeat((byte)0xFF, 36).ToArray();
            foreach (var (slot, id) in new[] { (0, 262150), (3, 589830), (6, 851970), (21, 1179650), (24, 1572865) })
                Bytes(3, (0, id, 3)).CopyTo(ids2, slot);
            fake.Characteristics[2].Value = ids2;
            fake.Characteristics[4].Value = new byte[20];
            fake.Characteristics[5].Value = Bytes(12, (4, 10132, 2), (6, 2150, 2), (8, 4550, 2), (10, 31, 2));
            fake.Characteristics[6].Value = Bytes(10, (0, 370, 2), (2, 1380, 2), (4, 1000, 2), (6, 4, 1));
            fake.Characteristics[7].Value = new byte[6];
            fake.Characteristics[8].Value = Bytes(22, (0, 3500, 2), (2, 900, 2), (6, 850, 2));
            fake.Characteristics[9].Value = Bytes(19, (0, 100, 2), (2, -100, 2), (4, 0, 2), (12, 4546234, 3), (15, 428234, 3), (18, 88, 1));
            fake.Characteristics[10].Value = Bytes(4, (0, 2500, 3));
            ((Adapter)CrossBluetoothLE.Current.Adapter).AddDevice(device);
            return fake;
        }

        public T Sensor<T>() where T : ISensor => Box.Sensors.OfType<T>().Single();
    }

    [Collection("Core")]
    public class BoxTests
    {
        [Fact]
        public async Task KnownBox_AutoConnects_CharacteristicBytesBecomeSensorValues()
        {
            using var host = CoreTestHost.Start();
            var fake = await FakeBox.ConnectAsync(host);
            var box = fake.Box;

            // 1: serial number and alarm state; 2: the sensors behind the ids
            Assert.Equal(FakeBox.Serial, box.DataBox.SerialNumber);
            Assert.True(box.IsAlarmActivated);
            Assert.Equal(589830, fake.Sensor<OilTemperature1Sensor>().SensorId);
            Assert.Equal(1572865, fake.Sensor<Lambda1Sensor>().SensorId);
            Assert.Equal(8 + 7, box.Sensors.Count);
            Assert.All(box.Sensors, s => Assert.True(s.IsConnected, s.GetType().Name));

            Assert.Equal(1013.2, fake.Sensor<Bme280PressureSensor>().Value.Value, 3);      // 5
            Assert.Equal(21.5, fake.Sensor<Bme280TemperatureSensor>().Value.Value, 3);
            Assert.Equal(45.5, fake.Sensor<Bme280HumiditySensor>().Value.Value, 3);
            Assert.Equal(31, fake.Sensor<NrfTemperatureSensor>().Value.Value, 3);
            Assert.Equal(3.7, fake.Sensor<VoltageInternalSensor>().Value.Value, 3);        // 6
            Assert.Equal(13.8, fake.Sensor<VoltageExternalSensor>().Value.Value, 3);
            Assert.Equal(0.7869, fake.Sensor<Lambda1Sensor>().Value.Value, 4);
            Assert.Equal(3.5, fake.Sensor<OilPressure1Sensor>().Value.Value, 3);           // 8
            Assert.Equal(90, fake.Sensor<OilTemperature1Sensor>().Value.Value, 3);
            Assert.Equal(85, fake.Sensor<CoolantTemperature1Sensor>().Value.Value, 3);
            Assert.Equal(100 / 32767d * 500, fake.Sensor<GyroSensor>().Value.X, 3);       // 9
            Assert.Equal(-100 / 32767d * 500, fake.Sensor<GyroSensor>().Value.Y, 3);
            Assert.Equal(48.7758, fake.Sensor<GpsCoordinateSensor>().Value.Latitude, 4);
            Assert.Equal(9.1889, fake.Sensor<GpsCoordinateSensor>().Value.Longitude, 4);
            Assert.Equal(88, fake.Sensor<GpsSpeedSensor>().Value.Value, 3);
            Assert.Equal(1500, fake.Sensor<RpmSensor>().Value.Value, 3);                   // 10: 4-stroke, 4 cylinders

            // a notification brings the new value
            fake.Characteristics[8].Notify(FakeBox.Bytes(22, (0, 3500, 2), (2, 1000, 2), (6, 850, 2)));
            var oil = fake.Sensor<OilTemperature1Sensor>();
            Assert.Equal(100, oil.Value.Value, 3);

            Assert.Equal("100 °C", oil.ValueText);
            Assert.Equal("88 km/h", fake.Sensor<GpsSpeedSensor>().ValueText);

            // the theft alarm is switched off on the box (1: byte 3 = 0x11) and in the data
            byte[] written = null;
            fake.Characteristics[1].OnWrite = b => written = b;
            var boxService = CoreTestHost.Resolve<ISelmeliaBoxService>();
            await boxService.SetIsAlarmActivated(false);
            Assert.Equal(0x11, written[3]);
            Assert.False(box.IsAlarmActivated);
            await boxService.DisconnectFromBox();
        }
    }
}
