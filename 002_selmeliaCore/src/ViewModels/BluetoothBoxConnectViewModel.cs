/*
 * Lets the user pick a Bluetooth box from nearby devices. A scan starts each time the view
 * appears, and devices that pass the name filter reach Boxes through a weak subscription to the
 * adapter's DeviceDiscovered event. IsNotScanning reports whether a scan is running. Selecting a
 * box initializes it through the box service and passes the connected box to onboarding; if that
 * fails, the list is cleared and a new scan starts. Cancel finishes the onboarding step with no
 * box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels.MainBox;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.WeakSubscription;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using selmelia.Core.Model;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using System.Threading;

using static selmelia.Core.App;

namespace selmelia.Core.ViewModels
{
    public class BluetoothBoxConnectViewModel : BaseViewModel
    {
        private readonly IMvxLog _log;
        private readonly IAdapter _bluetoothAdapter;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IOnboarding _onboarding;
        private readonly IBluetoothBoxService _bluetoothBoxService;
        private readonly IAlertService _alertService;
        /// <summary>
        /// Kept in a field so the weak subscription lives as long as this view model; because the
        /// subscription is weak, the singleton adapter does not keep the view model alive.
        /// </summary>
        private readonly IDisposable _adapterDeviceDiscoveredSubscription;
        private ObservableCollection<BoxModel> _boxes = new ObservableCollection<BoxModel>();
        private bool _isNotScanning;
        private IMvxCommand<BoxModel> _boxSelectedCommand;
        private IMvxCommand _scanCommand;
        private IMvxCommand _cancelCommand;

        public BluetoothBoxConnectViewModel(IMvxLogProvider logProvider,
            IAdapter bluetoothAdapter,
            ISelmeliaBoxService selmeliaBoxService,
            IOnboarding onboarding,
            IBluetoothBoxService bluetoothBoxService,
            IAlertService alertService)
        {
            _log = logProvider.GetLogFor<BluetoothBoxConnectViewModel>();
            _bluetoothAdapter = bluetoothAdapter;
            _selmeliaBoxService = selmeliaBoxService;
            _onboarding = onboarding;
            _bluetoothBoxService = bluetoothBoxService;
            _alertService = alertService;
            _adapterDeviceDiscoveredSubscription = _bluetoothAdapter.WeakSubscribe<IAdapter, DeviceEventArgs>(nameof(_bluetoothAdapter.DeviceDiscovered), AdapterDeviceDiscovered);
        }

        public ObservableCollection<BoxModel> Boxes {
            get => _boxes;
            private set {
                SetProperty(ref _boxes, value);
                RaisePropertyChanged(() => BoxesListIsEmpty);
            }
        }

        /// <summary>
        /// Computed from Boxes, so each place that changes the collection raises this property
        /// itself.
        /// </summary>
        public bool BoxesListIsEmpty => Boxes.Count < 1;

        public bool IsNotScanning
        {
            get => _isNotScanning;
            private set => SetProperty(ref _isNotScanning, value);
        }

        public IMvxCommand ScanCommand => _scanCommand ?? (_scanCommand = new MvxAsyncCommand(HandleScanCommand));

        public IMvxCommand<BoxModel> BoxSelectedCommand => _boxSelectedCommand ?? (_boxSelectedCommand = new MvxAsyncCommand<BoxModel>(OnBoxSelected));

        public IMvxCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxCommand(OnCancel));

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // ScanCommand catches scan errors, so a failure here is only logged and does not reach
            // the view lifecycle.
            ScanCommand.Execute();
        }

        /// <summary>
        /// The checks run in order and each one can stop the scan: the alert permission check,
        /// Bluetooth being on, then location permission. Every check except the first sets
        /// IsNotScanning to true before returning.
        /// </summary>
        private async Task Scan()
        {
            if (!await _alertService.StartCheckPermission())
            {
                return;
            }
            // Ble has to be on.
            if (!_bluetoothBoxService.IsOn)
            {
                IsNotScanning = true;
                await _alertService.Show<bool>(Alert.CreateInfoAlert(Strings.SelmeliaBoxBleNotActive, Strings.SelmeliaBoxNotActiveMessage));
                return;
            }

            // User has to give permission to location services.
            if (!Mvx.IoCProvider.Resolve<IDeviceService>().IsMainLocationPermissionEnabled())
            {
                IsNotScanning = true;
                return;
            }

            // Scanning and Shows List of Available Devices.
            IsNotScanning = false;
            // A scan that is already running is not started a second time; its results still
            // arrive through DeviceDiscovered.
            if (_bluetoothAdapter.IsScanning)
            {
                return;
            }

            Func<IDevice, bool> func = ShouldShowDevice;

            // The token cancels the scan after 15 seconds; only when the scan ends does
            // IsNotScanning go back to true.
            await _bluetoothAdapter.StartScanningForDevicesAsync(deviceFilter: func, cancellationToken: new CancellationTokenSource(TimeSpan.FromSeconds(15)).Token);
            IsNotScanning = true;
        }

        /// <summary>
        /// A case-insensitive prefix test: a device named "HTS_01" passes, while unnamed devices or
        /// a name like "box" are dropped.
        /// </summary>
        private bool ShouldShowDevice(IDevice device) => device != null && device.Name != null && device.Name.ToLowerInvariant().StartsWith("hts_");

        private void AdapterDeviceDiscovered(object sender, DeviceEventArgs e)
        {
            // Whether duplicates are skipped depends on BoxModel's equality, because Contains
            // compares this new wrapper with the existing ones.
            var box = new BoxModel(e.Device);
            if (!Boxes.Contains(box))
            {
                Boxes.Add(box);
                RaisePropertyChanged(() => BoxesListIsEmpty);
            }
        }

        private async Task HandleScanCommand()
        {
            try
            {
                await Scan();
            }
            catch (Exception e)
            {
                IsNotScanning = true;
                _log.Error(e, $"Scan failed");
            }
        }

        private async Task OnBoxSelected(BoxModel box)
        {
            _log.Trace($"Selected {box}");

            IDevice bleDevice = box.Device;

            // A null result means initialization failed; the else branch then clears the list and
            // scans again.
            BluetoothBox connectedBox = await _selmeliaBoxService.InitializeBox(this, new BluetoothBox(bleDevice));
            if (connectedBox != null)
            {
                _onboarding.FinishBluetoothBoxConnect(this, connectedBox);
            }
            else
            {
                _alertService.ShowToast(Strings.BluetoothBoxErrorNoLongerAvailable);
                // Replacing the collection raises BoxesListIsEmpty before the fresh scan starts.
                Boxes = new ObservableCollection<BoxModel>();
                ScanCommand.Execute();
            }
        }

        private void OnCancel()
        {
            // Finishes the onboarding connect step with no box.
            _onboarding.FinishBluetoothBoxConnect(this, null);
        }
    }
}
