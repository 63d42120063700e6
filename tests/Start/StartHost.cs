using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Widget;
using AndroidX.AppCompat.App;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Plugin.BLE;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Api;
using selmelia.Contracts.Enums;
using selmelia.Core;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Activities;
using selmelia.Tests.Core;
using Xunit;

namespace selmelia.Tests.Start
{
    /// <summary>Tests that start the app share static MvvmCross/App state, so they run one at a time.</summary>
    [CollectionDefinition("Core", DisableParallelization = true)]
    public class CoreCollection
    {
    }

    /// <summary>
    /// Starts the app in-process as the console program does (selmelia.Start.Program.Launch: launcher, real Setup and
    /// Droid services, app start) in a fresh temp SELMELIA_DATA_DIR, with the API stand-in started here and a box in reach
    /// (Plugin.BLE stand-in). The test acts as the user: commands on the shown view models, taps on shown dialogs.
    /// Use in [Collection("Core")]. Dispose removes the data folder and stops the API stand-in.
    /// </summary>
    public sealed class StartHost : IDisposable
    {
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "selmelia-start-" + Guid.NewGuid().ToString("N"));
        public ApiStandIn Api { get; }
        public FakeBox Box { get; }

        private readonly bool _ownsApi;

        /// <summary>Before the start, the API stand-in can be set up through configureApi (user, app build, firmware);
        /// an API stand-in given (as an earlier host's, for a new install) is used and left running.</summary>
        public static StartHost Start(Action<ApiStandIn> configureApi = null, ApiStandIn api = null) => new StartHost(configureApi, api);

        private StartHost(Action<ApiStandIn> configureApi, ApiStandIn api)
        {
            _ownsApi = api == null;
            Api = api ?? ApiStandIn.Start(0);
            configureApi?.Invoke(Api);
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("SELMELIA_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("SELMELIA_API_URL", Api.Url.ToString());
            Environment.SetEnvironmentVariable("SELMELIA_AUTH_API_URL", null);
            // App and MainView keep static state from an earlier start in this process.
            foreach (var name in new[] { "_messenger", "_navigationService" })
                typeof(App).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MainView.PortraitSize = MainView.LandscapeSize = Tuple.Create(-1, -1);
            CrossBluetoothLE.Current = new BluetoothLE();
            Box = FakeBox.AddToAdapter();
            selmelia.Start.Program.Launch();
        }

        /// <summary>
        /// First start as a user goes through it: privacy confirmed, box start, this host's box picked, login (by login, else
        /// with the API stand-in's account), a new vehicle with 4 cylinders, four-stroke, sensor settings closed, success.
        /// Returns the main screen's view model.
        /// </summary>
        public async Task<MainViewModel> OnboardAsync(Func<LoginViewModel, Task> login = null)
        {
            var connect = await BoxConnectAsync();
            await Until(() => connect.Boxes.Any(b => b.Device == Box.Device));
            connect.BoxSelectedCommand.Execute(connect.Boxes.First(b => b.Device == Box.Device));

            (await Screen<OnboardingLoginDecisionViewModel>()).YesCommand.Execute();
            var loginScreen = await Screen<LoginViewModel>();
            if (login != null)
                await login(loginScreen);
            else
            {
                loginScreen.Mail = Api.Email;
                loginScreen.Pw = Api.Password;
                await loginScreen.LoginCommand.ExecuteAsync();
            }

            var vehicle = await Screen<VehicleRequiredSetupViewModel>();
            vehicle.Cylinder = 4;
            vehicle.Stroke = StrokeOption.Four;
            vehicle.ContinueCommand.Execute();

            await (await Screen<SensorInitialSettingsViewModel>()).CloseInitialSettingsViewCommand.ExecuteAsync();
            (await Screen<SuccessfullyOnboardingViewModel>()).StartCommand.Execute();
            await Screen<LiveViewModel>(); // the main screen opens its live tab
            return ((MainView)Resolve<IMvxAndroidCurrentTopActivity>().Activity).ViewModel;
        }

        /// <summary>First start up to the box search: privacy confirmed, welcome, box start.</summary>
        public static async Task<BluetoothBoxConnectViewModel> BoxConnectAsync()
        {
            var welcome = await Screen<WelcomeViewModel>();
            (await Dialog(Strings.PrivacyDialogHead)).Click(1); // confirm (both buttons read "Privacy Policy")
            welcome.ClickCheckCommand.Execute();
            (await Screen<BluetoothBoxStartViewModel>()).StartCommand.Execute();
            return await Screen<BluetoothBoxConnectViewModel>();
        }

        public static T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        public static MvxAndroidViewPresenter Presenter => (MvxAndroidViewPresenter)Resolve<IMvxViewPresenter>();

        /// <summary>Waits until a T is on screen (and the code that showed it has gone on), and returns it.</summary>
        public static async Task<T> Screen<T>(int seconds = 20) where T : class, IMvxViewModel
        {
            await Until(() => Presenter.Current is T, seconds, () => $"{typeof(T).Name} not shown; on screen: {Presenter.Current?.GetType().Name}");
            await Task.Delay(100);
            return (T)Presenter.Current;
        }

        /// <summary>Waits for a shown dialog with that title.</summary>
        public static async Task<AlertDialog> Dialog(string title, int seconds = 20)
        {
            await Until(() => AlertDialog.Showing.Any(d => d.Title == title), seconds, () => $"no dialog '{title}'; shown: {Shown()}");
            return AlertDialog.Showing.First(d => d.Title == title);
        }

        /// <summary>Waits for a shown dialog with a button (or list item) of that text and taps it.</summary>
        public static async Task Tap(string button, int seconds = 20)
        {
            static int Item(AlertDialog d, string text) => d.View is ListView l ? ((ArrayAdapter<string>)l.Adapter).Items.IndexOf(text) : -1;
            AlertDialog Find() => AlertDialog.Showing.FirstOrDefault(d => d.Buttons.Any(b => b.Text == button) || Item(d, button) >= 0);
            await Until(() => Find() != null, seconds, () => $"no dialog with '{button}'; shown: {Shown()}");
            var dialog = Find();
            if (dialog.View is ListView list)
                list.PerformItemClick(null, Item(dialog, button), 0);
            else
                dialog.Click(dialog.Buttons.FindIndex(b => b.Text == button));
        }

        private static string Shown() => string.Join(", ", AlertDialog.Showing.Select(d => d.Title));

        public static async Task Until(Func<bool> condition, int seconds = 20, Func<string> failure = null)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); await Task.Delay(50))
                if (DateTime.UtcNow > end)
                    throw new TimeoutException(failure?.Invoke() ?? "condition not met");
        }

        /// <summary>
        /// The app is left running and its Store follows HOME. What the app offers stops what it started: demo mode ends
        /// auto-connect and the box connection, the reset stops the demo values, so the value log (every 2 s) has nothing
        /// more to write; HOME points at an empty folder, not at the working directory.
        /// </summary>
        public void Dispose()
        {
            var boxes = Resolve<ISelmeliaBoxService>();
            boxes.InitializeWithDemoVehicle().Wait(TimeSpan.FromSeconds(10));
            boxes.ResetToFactorySettings().Wait(TimeSpan.FromSeconds(10));
            var ended = Path.Combine(Path.GetTempPath(), "selmelia-start-ended");
            Directory.CreateDirectory(Path.Combine(ended, "Documents"));
            Environment.SetEnvironmentVariable("HOME", ended);
            foreach (var dialog in AlertDialog.Showing)
                dialog.Dismiss();
            if (_ownsApi)
                Api.Dispose();
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
