/*
 * Hosts the main screen, with commands that navigate to the live, diagram, map, settings and help
 * screens, Android bottom-tab switching and the box search-and-connect flow. Connection status is
 * derived from Bluetooth power, the box service's auto-connect state and the current box's
 * connection. It is recomputed every second by a timer and whenever an auto-connect state message
 * arrives. The tab list is built only on Android; elsewhere it stays null and ShowTab does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Exceptions;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.API.Models;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Contracts;
using selmelia.Core.Enums;
using selmelia.Core.SelmeliaBox;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model;
using selmelia.Core.Services;
using selmelia.Core.ViewModels.Settings;

namespace selmelia.Core.ViewModels
{
    public class MainViewModel : BaseViewModel, ITabHostViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAppUpdateService _appUpdateService;
        private readonly IDeviceService _deviceService;
        private readonly IAlertService _alertService;
        private readonly IBluetoothBoxService _bluetoothBoxService;

        /// <summary>
        /// Fires every second from construction onward, and each tick recomputes ConnectionState on
        /// the main thread.
        /// </summary>
        private Timer _rssiUpdateTimer;

        private IMvxCommand _searchAndConnectCommand;
        private ConnectionState _connectionState;

        private MvxSubscriptionToken _tokenSelmeliaBoxAutoConnectStateChangedMessage;

        /// <summary>
        /// Holds the id of the last tab shown through ShowTab; ShowHelp passes it to the help
        /// screen.
        /// </summary>
        public string CurrentTab { get; set; } = string.Empty;

        public MainViewModel(
            IMvxNavigationService navigationService,
            ISelmeliaBoxService selmeliaBoxService,
            IAppUpdateService appUpdateService,
            IDeviceService deviceService,
            IMvxMessenger messenger,
            IAlertService alertService, IBluetoothBoxService bluetoothBoxService)
        {
            _navigationService = navigationService;
            _selmeliaBoxService = selmeliaBoxService;
            _appUpdateService = appUpdateService;
            _deviceService = deviceService;
            _alertService = alertService;
            _bluetoothBoxService = bluetoothBoxService;

            ShowAnalogInstrumentsCommand = new MvxAsyncCommand(ShowLive);
            ShowDiagramCommand = new MvxAsyncCommand(ShowDiagrams);
            ShowMapCommand = new MvxAsyncCommand(ShowMap);
            ShowSettingsCommand = new MvxAsyncCommand(ShowSettings);

            SetTimerForRssiUpdate();

            // The token is kept in a field because the messenger drops a subscription once its
            // token is no longer referenced.
            _tokenSelmeliaBoxAutoConnectStateChangedMessage = messenger.Subscribe<SelmeliaBoxAutoConnectStateChangedMessage>(OnSelmeliaBoxAutoConnectStateChangedMessage);

            // Tabs are created through the IoC container so each one gets its dependencies
            // injected; on other platforms Tabs stays null.
            if(deviceService.Platform == Platform.Android)
            {
                Tabs = new List<TabViewModel>
                {
                    Mvx.IoCProvider.IoCConstruct<LiveViewModel>(),
                    Mvx.IoCProvider.IoCConstruct<DiagramsViewModel>(),
                    Mvx.IoCProvider.IoCConstruct<MapViewModel>(),
                    Mvx.IoCProvider.IoCConstruct<AppSettings_ViewModel>()
                };
            }
        }

        public override Task Initialize()
        {
            return base.Initialize();
        }

        public List<TabViewModel> Tabs { get; }

        public IMvxCommand SearchAndConnectCommand => _searchAndConnectCommand ?? (_searchAndConnectCommand = new MvxAsyncCommand(SearchAndConnect));
        public MvxAsyncCommand ShowDiagramCommand { get; }
        public MvxAsyncCommand ShowMapCommand { get; }
        public MvxAsyncCommand ShowSettingsCommand { get; }
        public MvxAsyncCommand ShowAnalogInstrumentsCommand { get; }

        /// <summary>
        /// A new command is created on each read of this property, and ShowHelpCommand below does
        /// the same.
        /// </summary>
        public IMvxCommand BottomNavigationItemSelectedCommand => new MvxCommand<string>(ShowTab);
        public IMvxCommand ShowHelpCommand => new MvxAsyncCommand(ShowHelp);

        public ConnectionState ConnectionState
        {
            get => _connectionState;
            private set => SetProperty(ref _connectionState, value);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Reaching this screen marks the login flow as finished and starts the app version
            // check, on every appearance.
            App.IsInLoginFlow = false;
            _appUpdateService.StartCheckAppVersionAndShowUpdateHint();
        }

        private async Task ShowLive()
        {
            await _navigationService.Navigate<LiveViewModel>();
        }
        private async Task ShowDiagrams()
        {
            await _navigationService.Navigate<DiagramsViewModel>();
        }
        private async Task ShowMap()
        {
            await _navigationService.Navigate<MapViewModel>();
        }
        private async Task ShowSettings()
        {
            await _navigationService.Navigate<AppSettings_ViewModel>();
        }

        private async Task ShowHelp()
        {
            await _navigationService.Navigate<HelpAppViewModel, string>(CurrentTab);
        }

        public void ShowTab(string tabId)
        {
            if (Tabs == null) { return; }
            // Selecting the tab already shown is ignored, except for settings, which navigates
            // again each time. An unknown id matches no tab, so nothing happens and CurrentTab
            // keeps its old value.
            if (CurrentTab == tabId && CurrentTab != "settings") { return; }

            foreach (var tab in Tabs)
            {
                if (tabId == tab.TabId)
                {
                    _navigationService.Navigate(tab);
                    CurrentTab = tab.TabId;
                    return;
                }
            }
        }

        private async Task SearchAndConnect()
        {
            // Three guards end early without searching: a box that is already connected, an
            // auto-connect that is validating, or a permission check that returns false.
            if (_selmeliaBoxService.CurrentBox?.IsConnected == true) { return; }
            if (_selmeliaBoxService.AutoConnectState == SelmeliaBoxAutoConnectState.Validating) { return; }
            if (!await _alertService.StartCheckPermission()) { return; }

            // The Waiting scope is disposed when the search finishes or throws.
            using (new Waiting(this))
            {
                await _selmeliaBoxService.SearchAndConnectToBox(this);
            }
        }

        private void OnSelmeliaBoxAutoConnectStateChangedMessage(SelmeliaBoxAutoConnectStateChangedMessage obj)
        {
            UpdateConnectionState();
        }

        #region ConnectionState Update

        private void SetTimerForRssiUpdate()
        {
            _rssiUpdateTimer = new System.Timers.Timer();
            _rssiUpdateTimer.Elapsed += OnTimedEvent;
            _rssiUpdateTimer.Interval = 1000;
            _rssiUpdateTimer.Start();
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed on a thread-pool thread, so the update is marshalled to
            // the main thread before it sets the bound property.
            InvokeOnMainThread(UpdateConnectionState);
        }

        private void UpdateConnectionState()
        {
            // Bluetooth being off overrides every other state and reports Disconnected, even when
            // the current box reports IsConnected.
            if (!_bluetoothBoxService.IsOn)
            {
                ConnectionState = ConnectionState.Disconnected;

                return;
            }

            var isConnected = _selmeliaBoxService.CurrentBox?.IsConnected ?? false;

            // Connecting takes precedence over an existing connection, and Validating counts as
            // Connected. For example, with Bluetooth on, state Validating and no current box, the
            // result is Connected. With any other state and no box, the result is Disconnected.
            if (_selmeliaBoxService.AutoConnectState == SelmeliaBoxAutoConnectState.Connecting)
            {
                ConnectionState = ConnectionState.Connecting;
            }
            else if (_selmeliaBoxService.AutoConnectState == SelmeliaBoxAutoConnectState.Validating
                    || isConnected)
            {
                ConnectionState = ConnectionState.Connected;
            }
            else
            {
                ConnectionState = ConnectionState.Disconnected;
            }
        }
        #endregion
    }
}
