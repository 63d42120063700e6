using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Enums;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class CautionTests
    {
        [Fact]
        public async Task ValueOutsideCautionLimits_IsCautionAndRaisesTheAlarm_InsideIsNot()
        {
            using var host = CoreTestHost.Start();
            var fake = await FakeBox.ConnectAsync(host);
            var coolant = fake.Sensor<CoolantTemperature1Sensor>(); // 85 °C, caution limits 0..100
            Assert.False(coolant.IsCaution);

            await Task.Delay(5200); // no alarm in the first 5 s after the first value
            fake.Characteristics[8].Notify(FakeBox.Bytes(22, (0, 3500, 2), (2, 900, 2), (6, 1100, 2)));

            Assert.Equal(110, coolant.Value.Value, 3);
            Assert.Equal(CautionOption.TooHigh, coolant.Caution);
            for (var i = 0; i < 20 && !host.Alerts.Shown.Any(s => s.StartsWith("Sensor Note")); i++)
                await Task.Delay(50);
            Assert.Contains(host.Alerts.Shown, s => s.StartsWith("Sensor Note"));

            fake.Characteristics[8].Notify(FakeBox.Bytes(22, (0, 3500, 2), (2, 900, 2), (6, 950, 2)));
            Assert.False(coolant.IsCaution);
        }
    }
}
