/*
 * Bootstraps the MvvmCross application. Initialize fills the IoC container, mostly with lazy
 * singletons that are built only when first resolved. It then registers the localized text
 * provider eagerly and sets InitialViewModel as the start screen. The static members give other
 * view models shared access to the log, the messenger, the navigation service and two login-flow
 * flags. AppDidBecomeActive starts the active-alarm check through the GTA service each time it is
 * called.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Core;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels;
using selmelia.Data.Contracts;
using selmelia.Data.Services;
using selmelia.Dfu;
using selmelia.Core.ViewModels.MainBox;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Plugin.Settings;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using selmelia.Data;
using selmelia.Core.Model;
using selmelia.Core.ViewModels.Vehicle;

namespace selmelia.Core
{
    public class App : MvxApplication
    {
        private static IMvxMessenger _messenger;

        /// <summary>
        /// Resolves the log provider on every read instead of caching it, so each access returns a
        /// log tagged with the App name.
        /// </summary>
        public static IMvxLog Log => Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(nameof(App));

        /// <summary>
        /// Resolved on first access and cached in _messenger; later reads skip the container.
        /// </summary>
        public static IMvxMessenger Messenger => _messenger ?? (_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>());

        private static IMvxNavigationService _navigationService;

        public static IMvxNavigationService NavigationService => _navigationService ?? (_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>());


        /// <summary>
        /// Set from outside this class; BaseVehiclesViewModel falls back to it to decide whether
        /// demo vehicles are listed when no navigation parameter was passed.
        /// </summary>
        public static bool IsInLoginFlow { get; set; }
        /// <summary>
        /// True while Settings.CurrentVehicleId has no value; it is computed on each read, so it
        /// follows the stored setting.
        /// </summary>
        public static bool IsInInitialLoginFlow => !Settings.CurrentVehicleId.HasValue;

        public override void Initialize()
        {
            // Registers every creatable type in this assembly whose name ends in "Service" under
            // each interface it implements, as a singleton constructed on first resolve.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDbContextFactory, DbContextFactory>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDbContextScopeFactory, DbContextScopeFactory>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAmbientDbContextLocator, AmbientDbContextLocator>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMakeRepository, MakeRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVehicleDataRepository, VehicleDataRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserRepository, UserRepository>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<selmelia.Core.Contracts.IConfiguration, ReleaseConfiguration>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICautionService, CautionService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<selmelia.Core.Contracts.ISensorValueService, SensorValueService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISetupService, SetupService>();

            //Bluetooth Services
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => CrossBluetoothLE.Current);
            // The lambda resolves IBluetoothLE, so it depends on the registration above and runs
            // only when IAdapter is first resolved, for example by BluetoothBoxConnectViewModel's
            // constructor.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => Mvx.IoCProvider.Resolve<IBluetoothLE>().Adapter);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBluetoothBoxService, BluetoothBoxService>();

            //Services
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IVehicleService, VehicleService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISensorRepository, SensorRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISelmeliaBoxService, SelmeliaBoxService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISelmeliaApiService, API.SelmeliaApiService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAccountService, AccountService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGtaService, GtaService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDFUStartService, DFUService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IOnboarding, Onboarding>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISyncService, SyncService>();

            // Registered as a ready instance rather than lazily, so the resx text provider over
            // Strings.ResourceManager exists as soon as Initialize runs.
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(new MvxResxTextProvider(Strings.ResourceManager));

            RegisterAppStart<InitialViewModel>();
        }

        public void AppDidBecomeActive()
        {
            // If nothing has resolved the GTA service yet, this call constructs it.
            Mvx.IoCProvider.Resolve<IGtaService>().StartCheckActiveAlarms();
        }
    }
}
