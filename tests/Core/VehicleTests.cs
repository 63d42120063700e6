using System;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class VehicleTests
    {
        [Fact]
        public async Task SelectVehicle_BySerialAndSensorId_UnknownBoxNone_ChosenByHandFreesItsSensors()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            host.Alerts.AnswerLast = _ => true;
            var repository = CoreTestHost.Resolve<IVehicleDataRepository>();
            var vehicle = new Vehicle { Name = "Monster", Make = "Ducati", Model = "Monster", Stroke = StrokeOption.Four, Cylinder = 2 };
            using (var scope = CoreTestHost.Resolve<IDbContextScopeFactory>().Create())
            {
                vehicle.LastBox = new Box { SerialNumber = "007-00001", LastAccess = DateTime.UtcNow };
                await repository.AddVehicleAsync(vehicle);
                await repository.AddSensorAsync(vehicle, new Sensor { SensorId = 589830, SensorType = SensorTypeOption.OilTemperature1, MaxValue = 180 },
                    await repository.GetSensorConfigBySensorTypeAsync(SensorTypeOption.OilTemperature1));
                await scope.SaveChangesAsync();
            }
            var vehicleService = CoreTestHost.Resolve<IVehicleService>();
            Assert.Equal(vehicle.Id, await vehicleService.SelectVehicle("007-00001", new[] { 589830 }, false));
            Assert.Null(await vehicleService.SelectVehicle("007-00002", new[] { 589830 }, false));

            // choosing it by hand frees its sensors for the new box (after a yes)
            Assert.True(await vehicleService.PrepareVehicleForSelectionByUser(vehicle.Id));
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                Assert.Empty((await repository.GetVehicleAsync(vehicle.Id)).Sensors);
        }
    }
}
