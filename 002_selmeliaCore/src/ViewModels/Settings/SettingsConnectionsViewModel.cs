/*
 * Binds a connection toggle to the real connection state of the current box and connects or
 * disconnects when the user flips it. The toggle is set from the box service on Initialize, on
 * every SelmeliaBoxIsConnectedChangedMessage, and again after each connect, disconnect or refused
 * permission. Because those updates go through the same setter, HandleChangedConnectionSetting
 * first checks whether the toggle already matches the box and then does nothing, so the updates do
 * not start new connection attempts.
 */
using System;
using System.Threading.Tasks;
using selmelia.Contracts.Enums;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.API.Models;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels.Settings
{
    public class SettingsConnectionsViewModel : BaseViewModel
    {
        /// <summary>
        /// A new command is built on every read; it only shows a coming-soon toast.
        /// </summary>
        public IMvxCommand UploadDataCommand => new MvxCommand(HandleNotImplementedCommand);

        private readonly IAlertService _alertService;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IDeviceService _deviceService;

        public SettingsConnectionsViewModel(
            IMvxMessenger messenger,
            IAlertService alertService,
            ISelmeliaBoxService selmeliaBoxService,
            IDeviceService deviceService)
        {
            _alertService = alertService;
            _selmeliaBoxService = selmeliaBoxService;
            _deviceService = deviceService;

            // Main-thread delivery lets the handler set the bound property directly.
            _selmeliaBoxIsConnectedChangedToken = messenger.SubscribeOnMainThread<SelmeliaBoxIsConnectedChangedMessage>(OnSelmeliaBoxIsConnectedChanged);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateIsConnectedToBox();
        }

        void HandleNotImplementedCommand()
        {
            _alertService.ShowToast(Strings.SettingsCommingSoon);
        }

        private void OnSelmeliaBoxIsConnectedChanged(SelmeliaBoxIsConnectedChangedMessage obj)
        {
            UpdateIsConnectedToBox();
        }

        private Boolean _isConnectedToBox;
        private readonly MvxSubscriptionToken _selmeliaBoxIsConnectedChangedToken;

        public Boolean IsConnectedToBox
        {
            get => _isConnectedToBox;
            set
            {
                if (!SetProperty(ref _isConnectedToBox, value))
                    return;

                // On Android, connecting first needs the permission check through the alert
                // service. If it is refused, the toggle is set back to the actual state.
                if (_deviceService.Platform == Platform.Android && _isConnectedToBox)
                {
                    CheckLocationPermission();
                }
                else
                {
                    HandleChangedConnectionSetting();
                }
            }
        }

        private async void CheckLocationPermission()
        {
            if (!await _alertService.StartCheckPermission())
            {
                UpdateIsConnectedToBox();
                return;
            }

            HandleChangedConnectionSetting();
        }

        private async void HandleChangedConnectionSetting()
        {
            // Nothing to do when the toggle already matches the box, which is the case when
            // UpdateIsConnectedToBox itself set the property.
            if (IsConnectedToBox == (_selmeliaBoxService.CurrentBox?.IsConnected ?? false))
                return;

            if (IsConnectedToBox)
            {
                // The view model is handed to the search; unlike disconnect, it runs without the
                // Waiting wrapper here.
                await _selmeliaBoxService.SearchAndConnectToBox(this);
            }
            else
            {
                using (new Waiting(this))
                {
                    await _selmeliaBoxService.DisconnectFromBox();
                }
            }

            // Sets the toggle to the actual outcome, so a failed connect turns it back off.
            UpdateIsConnectedToBox();
        }
        private void UpdateIsConnectedToBox()
        {
            IsConnectedToBox = _selmeliaBoxService.CurrentBox?.IsConnected ?? false;
        }
    }
}
