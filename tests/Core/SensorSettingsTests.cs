using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class SensorSettingsTests
    {
        [Fact]
        public async Task SensorDetail_RangesAndCautionLimitsSavedInUserUnits_ResetToFactoryValues()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            var boxService = CoreTestHost.Resolve<ISelmeliaBoxService>();
            await boxService.InitializeWithDemoVehicle();
            ((selmelia.Core.SelmeliaBox.Fake.FakeSelmeliaBox)boxService.CurrentBoxOrDemoBox).StopSensorUpdates();
            var live = boxService.CurrentBoxOrDemoBox.Sensors.Single(s => s.SensorType == SensorTypeOption.CoolantTemperature1);
            var id = live.SensorConfig.DataSensor.Id;
            Settings.Unit = UnitTypeOption.Other;

            await CoreTestHost.Resolve<IMvxNavigationService>()
                .Navigate<SensorSettingsDetailViewModel, SensorSettingsDetailViewModel.NavigationParameters>(new SensorSettingsDetailViewModel.NavigationParameters { Id = id });
            var vm = (SensorSettingsDetailViewModel)((MvxConsoleViewPresenter)CoreTestHost.Resolve<IMvxViewPresenter>()).Current;
            Assert.Equal(356, vm.ValueMax, 3); // 180 °C shown in °F
            Assert.Equal(212, vm.CautionMax, 3);

            vm.ValueMax = 302;
            vm.CautionMax = 194;
            vm.SensorNamedByUser = "Radiator";
            await ((IMvxAsyncCommand)vm.SaveCommand).ExecuteAsync();

            Sensor saved;
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                saved = await CoreTestHost.Resolve<IVehicleDataRepository>().GetSensorAsync(id);
            Assert.Equal((150d, 90d, "Radiator"), (System.Math.Round(saved.MaxValue, 6), System.Math.Round(saved.CautionMax, 6), saved.SensorNamedByUser));
            Assert.Equal(90, live.SensorConfig.CautionMax, 6); // the running sensor takes the new limit

            await ((IMvxAsyncCommand)vm.FactorySettingsCommand).ExecuteAsync();
            await ((IMvxAsyncCommand)vm.SaveCommand).ExecuteAsync();
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                saved = await CoreTestHost.Resolve<IVehicleDataRepository>().GetSensorAsync(id);
            Assert.Equal((180d, 100d, 0d, ""), (System.Math.Round(saved.MaxValue, 6), System.Math.Round(saved.CautionMax, 6), System.Math.Round(saved.CautionMin, 6), saved.SensorNamedByUser));
        }
    }
}
