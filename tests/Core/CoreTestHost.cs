using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.ViewModels;
using selmelia.Core;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.API.Models;
using selmelia.Core.Contracts;
using selmelia.Core.Model;
using selmelia.Core.Model.Config;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using Xunit;

namespace selmelia.Tests.Core
{
    /// <summary>Tests that start the app share static MvvmCross/App state, so they run one at a time.</summary>
    [CollectionDefinition("Core", DisableParallelization = true)]
    public class CoreCollection
    {
    }

    /// <summary>
    /// Runs the MvvmCross setup with the real App in a fresh temp SELMELIA_DATA_DIR, with small doubles for the
    /// platform services the Droid part implements. Dispose removes the data folder.
    /// </summary>
    public sealed class CoreTestHost : IDisposable
    {
        private class TestSetup : MvxSetup
        {
            protected override IMvxApplication CreateApp() => new App();
        }

        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "selmelia-core-" + Guid.NewGuid().ToString("N"));
        public TestAlertService Alerts { get; } = new TestAlertService();

        /// <summary>The API URL is the given one (an API stand-in) or a closed local port, so no outside host is called.</summary>
        public static CoreTestHost Start(Uri apiUrl = null) => new CoreTestHost(apiUrl);

        public static T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        private CoreTestHost(Uri apiUrl)
        {
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("SELMELIA_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("SELMELIA_API_URL", (apiUrl ?? new Uri("http://127.0.0.1:9/")).ToString());
            Environment.SetEnvironmentVariable("SELMELIA_AUTH_API_URL", null);
            ResetAppStatics();

            new TestSetup().Initialize();
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IStore>(new TestStore(Path.Combine(DataDir, Config.Static.DatabaseFileName)));
            ioc.RegisterSingleton<IAlertService>(Alerts);
            ioc.RegisterSingleton<IDeviceService>(new TestDeviceService(DataDir));
            ioc.RegisterSingleton<IPlatformCloudMessagingService>(new TestCloudMessaging());
            ioc.RegisterSingleton<IJavaScriptService>(new TestJavaScriptService());
            ioc.RegisterSingleton<IActionService>(new TestActionService());
        }

        /// <summary>Runs SetupService.Setup as the app's start does: database migrated, seed data, makes.</summary>
        public Task SetupAsync() => Resolve<ISetupService>().Setup();

        // App caches the messenger and navigation service of the first container in static fields.
        private static void ResetAppStatics()
        {
            foreach (var name in new[] { "_messenger", "_navigationService" })
                typeof(App).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        private class TestStore : IStore
        {
            public TestStore(string path) => DatabasePath = path;
            public string DatabasePath { get; }
        }

        /// <summary>Records what is shown; every alert answers with its first action's result (Ok), or its last (Yes) where AnswerLast holds for its message.</summary>
        public class TestAlertService : IAlertService
        {
            public List<string> Shown { get; } = new List<string>();
            public Predicate<string> AnswerLast { get; set; }
            public List<string> Notifications { get; } = new List<string>();

            public bool IsAlertShown() => false;

            public Task<TResult> Show<TResult>(Alert<TResult> alert, CancellationToken token = default)
            {
                lock (Shown) Shown.Add(alert.Title + ": " + alert.Message);
                return Task.FromResult(alert.Actions.Count > 0 ? alert.Actions[AnswerLast?.Invoke(alert.Message) == true ? alert.Actions.Count - 1 : 0].Result : default);
            }

            public void ShowToast(string text)
            {
                lock (Shown) Shown.Add(text);
            }

            public NotificationSound NotificationSoundForKeyOrDefault(string key) => new NotificationSound(key ?? "default", key ?? "default");
            public List<NotificationSound> AvailableNotificationSounds() => new List<NotificationSound> { new NotificationSound("default", "default") };
            public Task PlaySound(NotificationSound sound) => Task.CompletedTask;
            public void StopSound() { }

            public void ShowLocalNotification(string title, string message, NotificationSound sound)
            {
                lock (Notifications) Notifications.Add(title + ": " + message);
            }

            public Task<bool> StartCheckPermission() => Task.FromResult(true);
        }

        private class TestDeviceService : IDeviceService
        {
            public TestDeviceService(string dataDir) => LogsFolderPath = dataDir;
            public Platform Platform => Platform.Android;
            public Version CurrentBsVersion => new Version(1, 0);
            public bool IsInBackground => false;
            public int CurrentBuild => 1;
            public string Version => "1.0";
            public string LogsFolderPath { get; }
            public bool CanShowAppInStore => true;
            public void ShowAppInStore() { }
            public Task<bool> IsPushGranted() => Task.FromResult(false);
            public Task<bool> TryActivatePush() => Task.FromResult(false);
            public bool IsMainLocationPermissionEnabled() => false;
            public void ShowBottomNavigation(bool visible) { }
        }

        private class TestCloudMessaging : IPlatformCloudMessagingService
        {
            public Task<string> GetRegistrationToken() => Task.FromResult("test-push-token");
        }

        private class TestJavaScriptService : IJavaScriptService
        {
            public string InitialJavaScript { get; set; }
        }

        private class TestActionService : IActionService
        {
            public void SendEmail(string to, string subject, string body, List<ShareContent> attachments) { }
        }
    }
}
