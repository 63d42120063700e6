using System;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Core.Helpers;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using Xunit;
using Detail = selmelia.Core.ViewModels.Vehicle.VehicleDetailViewModel;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class VehicleTests
    {
        private static async Task<(Detail Vm, Task<int?> Closed)> Open(int id, Func<Detail, bool> loaded)
        {
            var closed = CoreTestHost.Resolve<IMvxNavigationService>()
                .Navigate<Detail, Detail.NavigationParameters, int?>(new Detail.NavigationParameters { Id = id, IsAdd = id == -1 });
            var presenter = (MvxConsoleViewPresenter)CoreTestHost.Resolve<IMvxViewPresenter>();
            for (var i = 0; i < 50 && !(presenter.Current is Detail vm && loaded(vm)); i++)
                await Task.Delay(20);
            return ((Detail)presenter.Current, closed);
        }

        private static async Task<Vehicle> Load(int id)
        {
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                return await CoreTestHost.Resolve<IVehicleDataRepository>().GetVehicleAsync(id);
        }

        [Fact]
        public async Task Vehicle_AddEditSelectDelete_ThroughDetailScreenAndVehicleService()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            host.Alerts.AnswerLast = _ => true;

            // add: stroke and cylinders are required
            var (add, added) = await Open(-1, _ => true);
            add.Name = "Monster"; add.Make = "Ducati"; add.Model = "Monster"; add.Stroke = StrokeOption.Four;
            await add.SaveCommand.ExecuteAsync();
            Assert.False(added.IsCompleted);
            add.Cylinder = 2;
            await add.SaveCommand.ExecuteAsync();
            var id = (await added).Value;

            // edit
            var (edit, edited) = await Open(id, vm => vm.Make == "Ducati");
            Assert.Equal(2, edit.Cylinder);
            edit.Stroke = StrokeOption.Two;
            edit.Combustion = CombustionOption.Diesel;
            await edit.SaveCommand.ExecuteAsync();
            Assert.Equal(id, await edited);
            var vehicle = await Load(id);
            Assert.Equal((StrokeOption.Two, CombustionOption.Diesel, "Monster"), (vehicle.Stroke, vehicle.Combustion, vehicle.Name));

            // select: the box's serial number and a sensor id find the vehicle; an unknown box finds none
            var repository = CoreTestHost.Resolve<IVehicleDataRepository>();
            using (var scope = CoreTestHost.Resolve<IDbContextScopeFactory>().Create())
            {
                var v = await repository.GetVehicleAsync(id);
                v.LastBox = new Box { SerialNumber = "007-00001", LastAccess = DateTime.UtcNow };
                await repository.AddSensorAsync(v, new Sensor { SensorId = 589830, SensorType = SensorTypeOption.OilTemperature1, MaxValue = 180 },
                    await repository.GetSensorConfigBySensorTypeAsync(SensorTypeOption.OilTemperature1));
                await scope.SaveChangesAsync();
            }
            var vehicleService = CoreTestHost.Resolve<IVehicleService>();
            Assert.Equal(id, await vehicleService.SelectVehicle("007-00001", new[] { 589830 }, false));
            Assert.Null(await vehicleService.SelectVehicle("007-00002", new[] { 589830 }, false));
            // choosing it by hand frees its sensors for the new box (after a yes)
            Assert.True(await vehicleService.PrepareVehicleForSelectionByUser(id));
            Assert.Empty((await Load(id)).Sensors);

            // delete (the demo vehicle stays, so deleting is allowed); the current vehicle falls back to the demo one
            Settings.CurrentVehicleId = id;
            var (delete, _) = await Open(id, vm => vm.Make == "Ducati");
            await ((MvvmCross.Commands.IMvxAsyncCommand)delete.DeleteCommand).ExecuteAsync();
            Assert.Null(await Load(id));
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                Assert.Equal((await repository.GetDemoVehicleAsync()).Id, Settings.CurrentVehicleId);
        }
    }
}
