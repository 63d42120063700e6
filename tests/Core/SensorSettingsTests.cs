using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using selmelia.Contracts.Enums;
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
        public async Task SensorDetail_RangesAndCautionLimitsSaved_ResetToFactoryValues()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            var boxService = CoreTestHost.Resolve<ISelmeliaBoxService>();
            await boxService.InitializeWithDemoVehicle();
            ((selmelia.Core.SelmeliaBox.Fake.FakeSelmeliaBox)boxService.CurrentBoxOrDemoBox).StopSensorUpdates();
            var live = boxService.CurrentBoxOrDemoBox.Sensors.Single(s => s.SensorType == SensorTypeOption.CoolantTemperature1);
            var id = live.SensorConfig.DataSensor.Id;

            await CoreTestHost.Resolve<IMvxNavigationService>()
                .Navigate<SensorSettingsDetailViewModel, SensorSettingsDetailViewModel.NavigationParameters>(new SensorSettingsDetailViewModel.NavigationParameters { Id = id });
            var vm = (SensorSettingsDetailViewModel)((MvxConsoleViewPresenter)CoreTestHost.Resolve<IMvxViewPresenter>()).Current;
            Assert.Equal((180d, -20d, 0d, 100d), (vm.ValueMax, vm.ValueMin, vm.CautionMin, vm.CautionMax));

            vm.ValueMax = 150;
            vm.CautionMin = -10;
            vm.CautionMax = 90;
            vm.SensorNamedByUser = "Radiator";
            await ((IMvxAsyncCommand)vm.SaveCommand).ExecuteAsync();

            Sensor saved;
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                saved = await CoreTestHost.Resolve<IVehicleDataRepository>().GetSensorAsync(id);
            Assert.Equal((150d, -10d, 90d, "Radiator"), (saved.MaxValue, saved.CautionMin, saved.CautionMax, saved.SensorNamedByUser));
            Assert.Equal(90, live.SensorConfig.CautionMax, 6); // the running sensor takes the new limit

            await ((IMvxAsyncCommand)vm.FactorySettingsCommand).ExecuteAsync();
            await ((IMvxAsyncCommand)vm.SaveCommand).ExecuteAsync();
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                saved = await CoreTestHost.Resolve<IVehicleDataRepository>().GetSensorAsync(id);
            Assert.Equal((180d, 0d, 100d, ""), (saved.MaxValue, saved.CautionMin, saved.CautionMax, saved.SensorNamedByUser));
        }
    }
}
