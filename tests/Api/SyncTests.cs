using System;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using MvvmCross.Commands;
using selmelia.Api;
using selmelia.Contracts.Enums;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using selmelia.Tests.Start;
using Xunit;
using Settings = selmelia.Core.Helpers.Settings;

namespace selmelia.Tests.Api
{
    [Collection("Core")]
    public class SyncTests
    {
        // The vehicle with its box and caution limits, as the restore must bring them back (the onboarding vehicle has no name
        // or model: the API takes "n/a" for them).
        private static async Task<object> Saved()
        {
            // The repository works on the ambient context, so the read needs an open scope; a
            // read-only one is enough.
            using (StartHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
            {
                var v = Assert.Single(await StartHost.Resolve<IVehicleDataRepository>().ListVehiclesWithRelationsAsync(), x => !x.IsDemoEntry);
                // Sensors are ordered by type so the string does not depend on row order, which
                // lets the two snapshots be compared as text.
                var limits = string.Join(";", v.Sensors.OrderBy(s => s.SensorType).Select(s => $"{s.SensorType} {s.SensorId} {s.CautionMin} {s.CautionMax}"));
                // A value tuple compares by its members, so Assert.Equal on the two boxed
                // snapshots compares the values themselves.
                return (v.Make, v.Stroke, v.Cylinder, v.LastBox?.SerialNumber, v.LastBox?.Name, v.LastBox?.MacAddress, limits);
            }
        }

        [Fact]
        public async Task Sync_UploadsVehicleBoxAndLimits_LoginOnNewInstallRestoresThem()
        {
            using var api = ApiStandIn.Start(0);
            object saved;
            using (var phone = StartHost.Start(api: api))
            {
                (await phone.OnboardAsync()).BottomNavigationItemSelectedCommand.Execute("settings");
                (await StartHost.Screen<AppSettings_ViewModel>()).SensorsClickCommand.Execute();
                var list = await StartHost.Screen<SensorSettingsViewModel>();
                await StartHost.Until(() => list.Items.Any(i => i.SensorType == SensorTypeOption.RPMDigital));
                // The returned task is discarded; the detail screen is awaited on the next line
                // instead.
                _ = list.NavigateToDetailCommand.ExecuteAsync(list.Items.First(i => i.SensorType == SensorTypeOption.RPMDigital));
                var detail = await StartHost.Screen<SensorSettingsDetailViewModel>();
                // The assert at the end expects 1 and 4999 for RPMDigital, so the limits before
                // this change are 0 and 5000.
                detail.CautionMin += 1;
                detail.CautionMax -= 1;
                // Taking the sync time before saving lets the wait below tell when a sync has run
                // after the save.
                var before = Settings.LastSync;
                await ((IMvxAsyncCommand)detail.SaveCommand).ExecuteAsync();
                await StartHost.Until(() => Settings.LastSync > before);
                saved = await Saved();
            }

            // The first host is disposed before this one starts, so only one host is running at a
            // time.
            using var newPhone = StartHost.Start(api: api);
            var welcome = await StartHost.Screen<WelcomeViewModel>();
            (await StartHost.Dialog(Strings.PrivacyDialogHead)).Click(1);
            welcome.ClickCheckCommand.Execute();
            (await StartHost.Screen<BluetoothBoxStartViewModel>()).RestoreAccountCommand.Execute();
            (await StartHost.Dialog(Strings.AccountSyncHintHeader)).Click(1);
            var login = await StartHost.Screen<LoginViewModel>();
            login.Mail = api.Email;
            login.Pw = api.Password;
            await login.LoginCommand.ExecuteAsync();
            (await StartHost.Screen<SuccessfullyOnboardingViewModel>()).StartCommand.Execute();
            await StartHost.Screen<LiveViewModel>(); // the main screen opens its live tab

            // The trailing ";" shows that another sensor type follows RPMDigital in the sorted
            // list.
            Assert.Contains("RPMDigital 262150 1 4999;", saved.ToString());
            Assert.Equal(saved, await Saved());
        }
    }
}
