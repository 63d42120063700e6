using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using MvvmCross;
using MvvmCross.Commands;
using selmelia.Api;
using selmelia.Core.API;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using selmelia.Tests.Core;
using Xunit;

namespace selmelia.Tests.Api
{
    /// <summary>Sign-in through the login screen, push token and logout through the user settings screen, theft alarm.</summary>
    [Collection("Core")]
    public class AccountTests
    {
        private static ISelmeliaApiService ApiService => CoreTestHost.Resolve<ISelmeliaApiService>();

        private static async Task<LoginViewModel> LogIn(string mail, string password)
        {
            var login = Mvx.IoCProvider.IoCConstruct<LoginViewModel>();
            login.Mail = mail;
            login.Pw = password;
            await login.LoginCommand.ExecuteAsync();
            return login;
        }

        [Fact]
        public async Task WrongPassword_IsRefused()
        {
            using var api = ApiStandIn.Start(0);
            using var host = CoreTestHost.Start(api.Url);
            await host.SetupAsync();

            var login = await LogIn(api.Email, api.Password + "x");

            Assert.Equal(Strings.LoginFailed, login.PasswordErrorText);
            Assert.False(ApiService.IsAuthenticated);
        }

        [Fact]
        public async Task Login_StoresTokenAndRegistersPushToken_Logout_EndsSession()
        {
            using var api = ApiStandIn.Start(0);
            using var host = CoreTestHost.Start(api.Url);
            await host.SetupAsync();

            var login = await LogIn(api.Email, api.Password);

            Assert.Null(login.PasswordErrorText);
            var token = ApiService.AuthenticationToken;
            Assert.NotNull(token);
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                Assert.Equal(token, (await CoreTestHost.Resolve<IUserRepository>().GetUserAsync()).ApiToken);
            Assert.Equal(new[] { "test-push-token" }, api.PushTokens.ToArray());

            var settings = Mvx.IoCProvider.IoCConstruct<UserSettingsViewModel>();
            await ((IMvxAsyncCommand)settings.LogoutUserCommand).ExecuteAsync();

            Assert.False(ApiService.IsAuthenticated);
            Assert.Empty(api.PushTokens);
            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                Assert.Null(await CoreTestHost.Resolve<IUserRepository>().GetUserAsync());
            ApiService.Authenticate(token); // the server no longer takes the old token
            await Assert.ThrowsAsync<RestClientException>(() => ApiService.GetDevices());
        }

        [Fact]
        public async Task TheftAlarm_IsShownAndAcknowledged()
        {
            using var api = ApiStandIn.Start(0);
            using var host = CoreTestHost.Start(api.Url);
            await host.SetupAsync();
            api.RaiseAlarm(7);
            await ApiService.Login(api.Email, api.Password);

            CoreTestHost.Resolve<IGtaService>().StartCheckActiveAlarms();

            await Eventually.True(async () => (await ApiService.GetActiveAlarms()).Count == 0);
            Assert.Contains(Strings.AlertAlarmNotificationConfirmTitle + ": " + Strings.AlertAlarmNotificationConfirmMessage, host.Alerts.Shown);
        }
    }
}
