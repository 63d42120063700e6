using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Firebase.Iid;
using Firebase.Messaging;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android;
using selmelia.Core.API;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using selmelia.Tests.Start;
using Xunit;

namespace selmelia.Tests.Api
{
    /// <summary>Push token registered at login, logout through the user settings screen; the theft alarm from the map tab and the server.</summary>
    [Collection("Core")]
    public class AccountTests
    {
        /// <summary>
        /// Resolved anew on every read, so it comes from the container of whichever host is running
        /// at that moment.
        /// </summary>
        private static ISelmeliaApiService ApiService => StartHost.Resolve<ISelmeliaApiService>();

        [Fact]
        public async Task Login_StoresTokenAndRegistersPushToken_Logout_EndsSession()
        {
            // Set before the host starts so that the login registers this token; the server's
            // PushTokens list is later compared with exactly this one value.
            FirebaseInstanceId.Instance.Token = "push-token";
            using var host = StartHost.Start();
            var main = await host.OnboardAsync();

            var token = ApiService.AuthenticationToken;
            // Repository reads need an ambient scope from the scope factory; the stored user's
            // ApiToken must equal the token the API service holds.
            using (StartHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
                Assert.Equal(token, (await StartHost.Resolve<IUserRepository>().GetUserAsync()).ApiToken);
            Assert.Equal(new[] { "push-token" }, host.Api.PushTokens.ToArray());

            main.BottomNavigationItemSelectedCommand.Execute("settings");
            var settings = await StartHost.Screen<AppSettings_ViewModel>();
            // Keeps waiting while UserName still shows the Login text, so the logout starts only
            // after the user has loaded.
            await StartHost.Until(() => settings.UserName != Strings.Login);
            settings.UserSettingsClickCommand.Execute();
            // ExecuteAsync lets the test await the whole logout before it checks the client and
            // the server.
            await ((IMvxAsyncCommand)(await StartHost.Screen<UserSettingsViewModel>()).LogoutUserCommand).ExecuteAsync();

            Assert.False(ApiService.IsAuthenticated);
            Assert.Empty(host.Api.PushTokens);
            await StartHost.Until(() => settings.UserName == Strings.Login);
            ApiService.Authenticate(token); // the server no longer takes the old token
            // The server rejects the stale token, and the client raises that as a
            // RestClientException.
            await Assert.ThrowsAsync<RestClientException>(() => ApiService.GetDevices());
        }

        [Fact]
        public async Task TheftAlarm_MapToggleSwitchesBoxAlarm_ServerAlarmShownAndAcknowledged()
        {
            using var host = StartHost.Start();
            var main = await host.OnboardAsync();
            main.BottomNavigationItemSelectedCommand.Execute("map");
            var map = (await StartHost.Screen<MapViewModel>()).OfflineMapModel;
            await StartHost.Until(() => map.CanSetAlarm && map.IsActivated); // the box reports its alarm on

            // a write the box does not answer: the switch shows the box's alarm still on
            host.Box.Characteristics[1].OnWrite = _ => throw new System.TimeoutException();
            map.ToggleIsActivatedCommand.Execute();
            // The wait ends once the waiting indicator is gone; the switch must still read on,
            // matching the box's own flag checked next.
            await StartHost.Until(() => map.WaitingModel == null && map.IsActivated);
            Assert.True(StartHost.Resolve<selmelia.Core.SelmeliaBox.Contracts.ISelmeliaBoxService>().CurrentBox.IsAlarmActivated);
            host.Box.Characteristics[1].OnWrite = null;

            map.ToggleIsActivatedCommand.Execute();
            (await StartHost.Dialog(Strings.AlertAlarmNotificationConfirmTitle)).Click(0);
            // After the confirmation, byte 3 of characteristic 1, which started as 0xDD, reads
            // 0x11.
            Assert.Equal(0x11, host.Box.Characteristics[1].Value[3]);

            host.Api.RaiseAlarm(7);
            // The user leaves the app (the main activity is paused and stopped); the server's push message is posted as a
            // notification (Firebase hands it to the app's service); the user comes back to the app.
            var activity = StartHost.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            activity.MoveToState(1);
            new selmelia.Droid.Service.SelmeliaFirebaseMessagingService().OnMessageReceived(
                new RemoteMessage(new RemoteMessage.Notification { Title = "Theft alarm", Body = "Your vehicle moves", Tag = "gta" }));
            // Last() takes the most recent notification, which is the one the messaging service
            // posted from the remote message.
            var posted = Android.App.NotificationManager.Posted.Last();
            Assert.Equal(("Theft alarm", "Your vehicle moves"), (posted.Title, posted.Text));
            activity.MoveToState(3);
            (await StartHost.Dialog(Strings.AlertAlarmNotificationConfirmTitle)).Click(0);
            // .Result blocks inside the polled condition; the wait ends when the server lists no
            // active alarm.
            await StartHost.Until(() => ApiService.GetActiveAlarms().Result.Count == 0);
        }

        [Fact]
        public async Task UserNameSaved_SessionExpired_LoggedOutWithAlert()
        {
            using var host = StartHost.Start();
            var main = await host.OnboardAsync();
            main.BottomNavigationItemSelectedCommand.Execute("settings");
            var settings = await StartHost.Screen<AppSettings_ViewModel>();
            await StartHost.Until(() => settings.UserName != Strings.Login);
            settings.UserSettingsClickCommand.Execute();
            var user = await StartHost.Screen<UserSettingsViewModel>();
            user.Name = "Ann";
            // Closes the user screen through the navigation service; the settings tab then shows
            // the new name.
            await StartHost.Resolve<MvvmCross.Navigation.IMvxNavigationService>().Close(user);
            await StartHost.Until(() => settings.UserName == "Ann");

            // the server forgets the token: the sync after a sensor's reset gets a 401
            var token = ApiService.AuthenticationToken;
            await ApiService.Logout();
            // Logout made the server drop the token; setting it again locally leaves the client
            // thinking it is logged in, so its next sync gets the 401.
            ApiService.Authenticate(token);
            settings.SensorsClickCommand.Execute();
            var sensors = await StartHost.Screen<SensorSettingsViewModel>();
            await StartHost.Until(() => sensors.Items.Any());
            sensors.Items.First().NavigateToDetailCommand.Execute();
            // Not awaited, so the test can go on and click the logged-out alert that this command
            // leads to.
            _ = ((IMvxAsyncCommand)(await StartHost.Screen<SensorSettingsDetailViewModel>()).FactorySettingsCommand).ExecuteAsync();
            (await StartHost.Dialog(Strings.AlertLoggedOutTitle)).Click(0);
            Assert.False(ApiService.IsAuthenticated);
            await StartHost.Until(() => settings.UserName == Strings.Login);
        }
    }
}
