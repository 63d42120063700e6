/*
 * Shows the app version and the connected box's firmware version, and starts the firmware update
 * screen and the factory reset. The firmware version is read from the current box when the screen
 * initializes. It is read again after each of the two actions, since either may change it. With no
 * connected box, or when the read throws, the no-box text is shown instead. The factory reset
 * starts only after a yes in the confirmation alert, and the screen shows its waiting state while
 * it runs.
 */
using System;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// App version and the connected box's firmware version, with the firmware update and the
    /// factory reset.
    /// </summary>
    public class SystemStatusViewModel : BaseViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;
        private string _firmwareVersion;

        public SystemStatusViewModel(
            IDeviceService deviceService,
            ISelmeliaBoxService selmeliaBoxService,
            IAlertService alertService,
            IMvxNavigationService navigationService)
        {
            _deviceService = deviceService;
            _selmeliaBoxService = selmeliaBoxService;
            _alertService = alertService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// A new command object is built on every read of these properties.
        /// </summary>
        public IMvxCommand FirmwareUpdateCheckBarClickCommand => new MvxAsyncCommand(HandleFirmwareUpdateCheckBarClickCommand);
        public IMvxCommand FactorySettingsBarClickCommand => new MvxAsyncCommand(HandleFactorySettingsBarClickCommand);

        /// <summary>
        /// Read from the device service on every get; it is not cached here.
        /// </summary>
        public string AppVersion => _deviceService.Version;

        public string FirmwareVersion
        {
            get => _firmwareVersion;
            // Only UpdateFirmwareVersion writes this; SetProperty raises the change notification
            // the binding listens to.
            private set => SetProperty(ref _firmwareVersion, value);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Awaited, so initialization finishes only after the box has answered or failed.
            await UpdateFirmwareVersion();
        }

        private async Task UpdateFirmwareVersion()
        {
            var box = _selmeliaBoxService.CurrentBox;
            // A box that exists but is not connected counts as no box, so no Bluetooth read is
            // tried.
            if (box == null || !box.IsConnected)
            {
                FirmwareVersion = Strings.BluetoothBoxConnectionNoBox;
                return;
            }

            try
            {
                FirmwareVersion = await box.BluetoothBox.GetVersion();
            }
            catch (Exception e)
            {
                // Any failure of the read is logged and shown as the no-box text, not passed on to
                // the caller.
                App.Log.Error(e, $"Reading the firmware version failed {e.Message}");
                FirmwareVersion = Strings.BluetoothBoxConnectionNoBox;
            }
        }

        private async Task HandleFirmwareUpdateCheckBarClickCommand()
        {
            // No device id: the update screen takes the current box, or offers recovery without
            // one. It returns when the update screen closes.
            await _navigationService.Navigate<DFUViewModel, string, bool>(string.Empty);
            // The version is read again because the update may have changed the box's firmware.
            await UpdateFirmwareVersion();
        }

        private async Task HandleFactorySettingsBarClickCommand()
        {
            var alert = Alert.CreateYesNoAlert(Strings.FactorySettingsHeader, Strings.FactorySettingsSub);
            // Show gives false for no, and the reset then never starts.
            if (!await _alertService.Show(alert))
                return;

            // Waiting is disposed even when the reset throws, so the waiting state ends; the toast
            // and the re-read are then skipped.
            using (new Waiting(this))
            {
                await _selmeliaBoxService.ResetToFactorySettings();
            }

            _alertService.ShowToast(Strings.FactorySettingsSet);
            // The version is read again so the screen matches the box after the reset.
            await UpdateFirmwareVersion();
        }
    }
}
