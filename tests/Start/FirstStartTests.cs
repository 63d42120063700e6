using System.Threading.Tasks;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using Xunit;

namespace selmelia.Tests.Start
{
    [Collection("Core")]
    public class FirstStartTests
    {
        [Fact]
        public async Task FirstStart_Onboarding_Login_Box_Vehicle_Sensors_MainScreenWithLiveValues()
        {
            using var host = StartHost.Start();

            var main = await host.OnboardAsync(async login =>
            {
                login.Mail = host.Api.Email;
                login.Pw = host.Api.Password + "x";
                await login.LoginCommand.ExecuteAsync();
                Assert.Equal(Strings.LoginFailed, login.PasswordErrorText);
                Assert.IsType<LoginViewModel>(StartHost.Presenter.Current);

                login.Pw = host.Api.Password;
                await login.LoginCommand.ExecuteAsync();
            });

            main.BottomNavigationItemSelectedCommand.Execute("live");
            var live = await StartHost.Screen<LiveViewModel>();
            Assert.Contains(live.BigAnalogInstruments, i => i.Sensor is OilTemperature1Sensor s && s.Value.Value == 90);
        }
    }
}
