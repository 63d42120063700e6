/*
 * Checks vehicle lookup for a connecting box and selecting a vehicle by hand. The onboarded
 * vehicle is found by the fake box's serial and sensor id, and a different serial with the same
 * sensor id finds nothing. After the user confirms the dialog, preparing the vehicle for selection
 * empties its sensor list.
 */
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Contracts;
using selmelia.Core.Helpers;
using selmelia.Core.Resources;
using selmelia.Data.Contracts;
using selmelia.Tests.Start;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class VehicleTests
    {
        [Fact]
        public async Task SelectVehicle_BySerialAndSensorId_UnknownBoxNone_ChosenByHandFreesItsSensors()
        {
            using var host = StartHost.Start();
            await host.OnboardAsync();
            var id = Settings.CurrentVehicleId.Value;
            var vehicleService = StartHost.Resolve<IVehicleService>();
            // The last argument is false in both calls, so only the serial differs between this
            // lookup and the one that returns null.
            Assert.Equal(id, await vehicleService.SelectVehicle(FakeBox.Serial, new[] { 589830 }, false));
            Assert.Null(await vehicleService.SelectVehicle("007-00002", new[] { 589830 }, false));

            // choosing it by hand frees its sensors for the new box (after a yes)
            var prepared = vehicleService.PrepareVehicleForSelectionByUser(id);
            (await StartHost.Dialog(Strings.VehicleSelectionByUserHead)).Click(1);
            Assert.True(await prepared);
            // The repository reads through the ambient context, so a read-only scope has to be
            // open.
            using (StartHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                Assert.Empty((await StartHost.Resolve<IVehicleDataRepository>().GetVehicleAsync(id)).Sensors);
        }
    }
}
