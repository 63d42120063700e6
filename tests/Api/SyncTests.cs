using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Api;
using selmelia.Contracts.Enums;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Tests.Core;
using Xunit;

namespace selmelia.Tests.Api
{
    [Collection("Core")]
    public class SyncTests
    {
        private static async Task LogInAndSync(ApiStandIn api)
        {
            await CoreTestHost.Resolve<ISelmeliaApiService>().Login(api.Email, api.Password);
            await CoreTestHost.Resolve<ISyncService>().SyncAsync();
        }

        [Fact]
        public async Task Sync_UploadsVehicleBoxAndLimits_AndRestoresThemIntoEmptyDatabase()
        {
            using var api = ApiStandIn.Start(0);
            using (var phone = CoreTestHost.Start(api.Url))
            {
                await phone.SetupAsync();
                using (var scope = CoreTestHost.Resolve<IDbContextScopeFactory>().Create())
                {
                    var box = new Box { SerialNumber = "001-00042", Name = "Garage box", MacAddress = "aabbccddeeff" };
                    var vehicle = new Vehicle { Name = "Racer", Make = "Audi", Model = "A4", Stroke = StrokeOption.Four, Cylinder = 4, LastBox = box, Sensors = new List<Sensor>() };
                    await CoreTestHost.Resolve<IVehicleDataRepository>().AddVehicleAsync(vehicle);
                    var rpm = await CoreTestHost.Resolve<ISensorRepository>().CreateDataSensor(vehicle, 7, SensorTypeOption.RPM);
                    rpm.CautionMin = 900;
                    rpm.CautionMax = 6500;
                    await scope.SaveChangesAsync();
                }
                await LogInAndSync(api);
            }

            using var newPhone = CoreTestHost.Start(api.Url);
            await newPhone.SetupAsync();
            await LogInAndSync(api);

            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
            {
                var restored = Assert.Single(await CoreTestHost.Resolve<IVehicleDataRepository>().ListVehiclesWithRelationsAsync());
                Assert.Equal(("Racer", "Audi", "A4", StrokeOption.Four), (restored.Name, restored.Make, restored.Model, restored.Stroke));
                Assert.Equal(("001-00042", "Garage box", "aabbccddeeff"), (restored.LastBox?.SerialNumber, restored.LastBox?.Name, restored.LastBox?.MacAddress));
                var rpm = restored.Sensors.Single(s => s.SensorType == SensorTypeOption.RPM);
                Assert.Equal(((int?)7, 900.0, 6500.0), (rpm.SensorId, rpm.CautionMin, rpm.CautionMax));
            }
        }
    }
}
