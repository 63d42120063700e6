using System;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.SelmeliaBox.Fake;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class DemoModeTests
    {
        [Fact]
        public async Task DemoVehicle_FakeBoxSensorsReplayTheDemoValueFiles()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            var boxService = CoreTestHost.Resolve<ISelmeliaBoxService>();

            await boxService.InitializeWithDemoVehicle();

            Assert.True(boxService.IsDemoMode);
            var box = (FakeSelmeliaBox)boxService.CurrentBoxOrDemoBox;
            var sensors = box.Sensors.Cast<IDigitalSensor>().ToList();
            Assert.Equal(FakeSelmeliaBox.DefaultSensors().Count, sensors.Count);
            bool HasValue(IDigitalSensor s) => !s.ValueText.TrimStart().StartsWith("-");
            for (var i = 0; i < 50 && !sensors.All(HasValue); i++)
                await Task.Delay(100);
            box.StopSensorUpdates();

            Assert.All(sensors, s => Assert.True(HasValue(s), $"{s.GetType().Name}: {s.ValueText}"));
            Assert.True(DemoGpsCoordinateSensor.ValueCount > 1);
        }
    }
}
