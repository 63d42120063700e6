/*
 * Runs the start-up sequence behind the first screen each time its view appears. Setup and
 * sensor-value initialization run at most once per instance, alongside a minimum three-second
 * delay, and then the view either starts onboarding or navigates to the main screen. Post-start
 * work, meaning box auto-start, alarm checks, sync and the token update, runs fire-and-forget so
 * that navigation is not held up by it.
 */
using selmelia.Core.API.Models;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using MvvmCross.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public class InitialViewModel : BaseViewModel
    {
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly ISelmeliaApiService _selmeliaApiService;
        private readonly ISyncService _syncService;
        private readonly ISensorValueService _sensorValueService;
        private readonly IGtaService _gtaService;
        private readonly ISetupService _setupService;
        private readonly IOnboarding _onboarding;
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// Cleared only after both setup steps succeed, so a failed start retries setup when the
        /// view appears again.
        /// </summary>
        private bool _isFirstTime = true;

        public InitialViewModel(ISelmeliaBoxService selmeliaBoxService,
                                ISelmeliaApiService selmeliaApiService,
                                ISyncService syncService,
                                ISensorValueService sensorValueService,
                                IGtaService gtaService,
                                ISetupService setupService,
                                IOnboarding onboarding,
                                IDeviceService deviceService)
        {
            _onboarding = onboarding;
            _deviceService = deviceService;
            _selmeliaBoxService = selmeliaBoxService;
            _selmeliaApiService = selmeliaApiService;
            _syncService = syncService;
            _sensorValueService = sensorValueService;
            _gtaService = gtaService;
            _setupService = setupService;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            StartInitialize();
        }

        /// <summary>
        /// async void because it is started from ViewAppeared; exceptions after the platform delay
        /// are caught and logged below, and on failure no navigation happens.
        /// </summary>
        private async void StartInitialize()
        {
            if (_deviceService.Platform == Platform.Android)
            {
                // For Android we have to wait a little to avoid exceptions - it seems to be a race-condition
                await Task.Delay(TimeSpan.FromSeconds(2));
            }

            try
            {
                var tasks = new List<Task>()
                {
                    // How to hide the bad initialization experience of fastly changing ui ;)
                    Task.Delay(TimeSpan.FromSeconds(3)),

                    InitializeApp()
                };

                // WhenAll completes when both the delay and InitializeApp complete, so the splash
                // stays at least three seconds, and longer if initialization is slow; a failure in
                // InitializeApp surfaces here and skips navigation.
                await Task.WhenAll(tasks);

                // Not awaited: post-start work runs while onboarding or navigation proceeds, and
                // its errors are logged separately.
                StartAfterInitializeAsync();
                // Onboarding replaces navigation to MainViewModel, so the two paths never both
                // run.
                if (_onboarding.NeedStartOnboarding)
                {
                    _onboarding.StartOnboard();
                    return;
                }
                else
                {
                    await App.NavigationService.Navigate<MainViewModel>();
                }
            }
            catch(Exception ex)
            {
                App.Log.Error($"Initialize failed with error {ex.Message}");
                App.Log.Trace(ex.StackTrace);
            }            
        }

        private async Task InitializeApp()
        {
            // Later appearances of the view skip setup and only repeat the delay and navigation.
            if(!_isFirstTime)
            {
                return;
            }

            await _setupService.Setup();
            await _sensorValueService.Initialize();

            _isFirstTime = false;
        }

        private async void StartAfterInitializeAsync()
        {
            try
            {
                await AfterInitialize();
            }
            catch (Exception ex)
            {
                App.Log.Error($"After initialize failed with error {ex.Message}");
                App.Log.Trace(ex.StackTrace);
            }
        }

        private async Task AfterInitialize()
        {
            if (Helpers.Settings.CurrentVehicleId.HasValue)
            {
                // AutoStart SelmeliaWolf

                await _selmeliaBoxService.InitializeAutoStart();
            }

            // The vehicle id is read again after the auto-start await. The following steps run
            // only for a selected vehicle and an authenticated API session, in this order: alarm
            // checks start, then sync, then the registration token update.
            if (Helpers.Settings.CurrentVehicleId.HasValue)
            {
                if (_selmeliaApiService.IsAuthenticated)
                {
                    _gtaService.StartCheckActiveAlarms();

                    await _syncService.SyncAsync();

                    await _gtaService.UpdateRegistrationToken();
                }
            }
        }
    }
}
