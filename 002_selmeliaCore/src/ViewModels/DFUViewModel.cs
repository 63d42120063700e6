/*
 * Firmware update screen for a Bluetooth box. When the view appears it shows a hint and finds a
 * connected device, using the navigation parameter, the current box or a recovery scan. It then
 * checks the server version, downloads the firmware zip into local storage and hands it to a
 * DFUServiceController. The controller reports back through the IDFUServiceDelegate and
 * IDFUProgressDelegate callbacks, which update _currentDfuState, the bindable progress and speed
 * properties, and the commands' CanExecute state. StartDFU does nothing until _device and
 * _firmware are both set, and _isRecoveryMode, set by the recovery scan, makes the firmware check
 * skip the installed-version comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Dfu;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.Types;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using PCLStorage;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Essentials;
using FileAccess = PCLStorage.FileAccess;
using FileSystem = PCLStorage.FileSystem;

namespace selmelia.Core.ViewModels
{
    public class DFUViewModel : BaseViewModel<string, bool>, IDFUServiceDelegate, IDFUProgressDelegate
    {
        //Dependencies
        private readonly ISelmeliaApiService _apiService;
        private readonly ISelmeliaBoxService _boxService;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IMvxLogProvider _logProvider;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxLog _log;

        private DFUServiceController _dfuController;
        /// <summary>
        /// Starts as Aborted, so CanExecuteStart treats a fresh screen like a stopped update.
        /// DfuStateDidChange overwrites it with each controller state and maps Completed back to
        /// Aborted.
        /// </summary>
        private DFUState _currentDfuState = DFUState.Aborted;
        /// <summary>
        /// Share of total bytes held by the softdevice plus bootloader. StepProgress fills the
        /// range 0 to this ratio during the first part and the range from the ratio to 1 during the
        /// last part. It stays 1 for single-part firmware.
        /// </summary>
        private float _firstPartRatio = 1.0f;
        /// <summary>
        /// Number of finished parts, derived as forPart - 1 in DfuProgressDidChange.
        /// </summary>
        private int _partsCompleted;
        private float _totalProgress;
        private float _stepProgress;
        private int _currentPart;
        private int _totalParts;
        private double _currentSpeed;
        private double _avgSpeed;
        private bool _startVisible;
        private bool _pauseVisible;
        private bool _resumeVisible;
        private bool _abortVisible;

        //Intializers
        private DFUFirmware _firmware;

        private IDevice _device;

        /// <summary>
        /// Set once a recovery scan has run. CheckForPossibleFirmware then offers the download
        /// without asking _boxService whether a newer version exists.
        /// </summary>
        private bool _isRecoveryMode = false;

        //MVVMCross
        private string _dfuStateText = "";
        private IMvxCommand _startCommand;
        private IMvxCommand _abortCommand;
        private IMvxCommand _pauseCommand;
        private IMvxCommand _resumeCommand;

        public DFUViewModel(ISelmeliaApiService apiService, ISelmeliaBoxService boxService, IBluetoothLE bluetoothLe, IMvxLogProvider logProvider, IAlertService alertService, IMvxNavigationService navigationService)
        {
            _apiService = apiService;
            _boxService = boxService;
            _bluetoothLe = bluetoothLe;
            _logProvider = logProvider;
            _alertService = alertService;
            _navigationService = navigationService;
            // All control buttons start hidden. StartDFU shows pause and abort once the controller
            // is running.
            StartVisible = PauseVisible = AbortVisible = ResumeVisible = false;
            _log = _logProvider.GetLogFor<DFUViewModel>();
        }

        
        /// <summary>
        /// Every CanExecute predicate reads _dfuController and _currentDfuState, so each method
        /// that changes them raises CanExecuteChanged again.
        /// </summary>
        public IMvxCommand StartCommand => _startCommand ??
                                           (_startCommand = new MvxCommand(StartDFU, CanExecuteStart));
        public IMvxCommand AbortCommand => _abortCommand ??
                                           (_abortCommand = new MvxAsyncCommand(AbortDFU, CanExecuteAbort));
        public IMvxCommand PauseCommand => _pauseCommand ??
                                           (_pauseCommand = new MvxCommand(PauseDFU, CanExecutePause));
        public IMvxCommand ResumeCommand => _resumeCommand ??
                                            (_resumeCommand = new MvxCommand(Resume, CanExecuteResume));

        public bool StartVisible
        {
            get => _startVisible;
            private set => SetProperty(ref _startVisible, value);
        }

        public bool PauseVisible
        {
            get => _pauseVisible;
            private set => SetProperty(ref _pauseVisible, value);
        }

        public bool AbortVisible
        {
            get => _abortVisible;
            private set => SetProperty(ref _abortVisible, value);
        }

        public bool ResumeVisible
        {
            get => _resumeVisible;
            private set => SetProperty(ref _resumeVisible, value);
        }

        /// <summary>
        /// Fraction from 0 to 1 across all parts, set in DfuProgressDidChange.
        /// </summary>
        public float TotalProgress
        {
            get => _totalProgress;
            set
            {
                SetProperty(ref _totalProgress, value);
                RaisePropertyChanged(() => TotalProgress);
            }
        }

        /// <summary>
        /// Fraction from 0 to 1 weighted by byte size through _firstPartRatio, not by part count.
        /// </summary>
        public float StepProgress
        {
            get => _stepProgress;
            set
            {
                SetProperty(ref _stepProgress, value);
                RaisePropertyChanged(() => StepProgress);
            }
        }
        
        public int CurrentPart
        {
            get => _currentPart;
            set => SetProperty(ref _currentPart, value);
        }

        private float _partProgress;

        /// <summary>
        /// Fraction from 0 to 1 of the current part only.
        /// </summary>
        public float PartProgress
        {
            get => _partProgress;
            set
            {
                SetProperty(ref _partProgress, value);
                RaisePropertyChanged(() => PartProgress);
            }
        }

        public int TotalParts
        {
            get => _totalParts;
            set => SetProperty(ref _totalParts, value);
        }

        public double CurrentSpeed
        {
            get => _currentSpeed;
            set => SetProperty(ref _currentSpeed, value);
        }

        public double AvgSpeed
        {
            get => _avgSpeed;
            set => SetProperty(ref _avgSpeed, value);
        }

        public string DFUStateText
        {
            get => _dfuStateText;
            set
            {
                SetProperty(ref _dfuStateText, value);
                RaisePropertyChanged(DFUStateText);
            }
        }

        private string _averageSpeedText;

        public string AverageSpeedText
        {
            get => _averageSpeedText;
            set
            {
                SetProperty(ref _averageSpeedText, value);
                RaisePropertyChanged(AverageSpeedText);
            }
        }

        private string _partProgressText;

        public string PartProgressText
        {
            get => _partProgressText;
            set
            {
                SetProperty(ref _partProgressText, value);
                RaisePropertyChanged(PartProgressText);
            }
        }

        /// <summary>
        /// Unlike the other commands, a new instance is built on every read of this property.
        /// </summary>
        public IMvxCommand CancelCommand => new MvxAsyncCommand(async () => { await _navigationService.Close(this); });

        /// <summary>
        /// Leaving the screen aborts any running transfer and drops the controller, so the Pause,
        /// Resume and Abort predicates report false afterwards.
        /// </summary>
        public override void ViewDisappearing()
        {
            base.ViewDisappearing();

            _dfuController?.Abort();
            _dfuController = null;
        }

        /// <summary>
        /// Runs the hint, the device lookup and the firmware check in that order. If no device was
        /// kept, CheckForPossibleBox has already closed the screen, so the method stops. Any
        /// exception escaping these steps is logged, shown as a not-connected error and closes the
        /// screen.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();
            try
            {
                var hintAlert = Alert.CreateInfoAlert(Strings.DfuUpdateHintTitle, Strings.DfuUpdateHintMessage);
                await _alertService.Show(hintAlert);

                await CheckForPossibleBox();

                if (_device == null)
                    return;

                await CheckForPossibleFirmware();
            }
            catch (Exception e)
            {
                _log.Error("DFU Update failed with: " + e.Message);
                var alert = Alert.CreateErrorAlert(Strings.Error, Strings.AlertBoxNotConnected);
                await _alertService.Show(alert);
                await _navigationService.Close(this);
            }
        }

        /// <summary>
        /// Replaces any existing firmware.zip in the Firmware folder and copies the API download
        /// into it. The read/write file stream is left open and returned to the caller, which
        /// passes it to DFUFirmware.
        /// </summary>
        private async Task<Stream> GetFirmwareFromApi()
        {
            var folder = await FileSystem.Current.LocalStorage
                .CreateFolderAsync("Firmware", CreationCollisionOption.OpenIfExists);
            var file = await folder.CreateFileAsync("firmware.zip", CreationCollisionOption.ReplaceExisting);
            var fileStream = await file.OpenAsync(FileAccess.ReadAndWrite);

            using (var firmwareStream = await _apiService.DownloadFirmware())
            {
                await firmwareStream.CopyToAsync(fileStream);
            }

            return fileStream;
        }

        /// <summary>
        /// Tries sources in this order: an already connected device whose Id string equals
        /// Parameter, then a connection to that known Guid with a 10-second timeout, then the
        /// current box's device. Only a device in the Connected state is kept in _device. Otherwise
        /// the user may try recovery, and if that also gives no connected device the screen closes.
        /// </summary>
        private async Task CheckForPossibleBox()
        {
            var deviceId = Parameter;

            IDevice device = null;

            // Parameter must be non-empty and differ from the string of a default-constructed
            // Guid, or the Guid lookup is skipped. A string that is not a Guid makes new Guid
            // throw, and ViewAppeared catches that.
            if (!string.IsNullOrEmpty(deviceId) && deviceId != new Guid().ToString())
            {
                // The token cancels the connect attempt after 10 seconds.
                var cancellationSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));

                device = _bluetoothLe.Adapter.ConnectedDevices.FirstOrDefault(d => d.Id.ToString() == deviceId) ??
                         await _bluetoothLe.Adapter.ConnectToKnownDeviceAsync(new Guid(deviceId), new ConnectParameters(true, true), cancellationSource.Token);
            }

            if (device == null)
                device = _boxService.CurrentBox?.BluetoothBox?.Device;

            if (device == null || device.State != DeviceState.Connected)
            {
                var alert = Alert<bool>.CreateAlert(Strings.Error, Strings.AlertBoxNotConnected, actions: new List<AlertAction<bool>>()
                {
                    new AlertAction<bool>(Strings.AlertBoxNotConnectedRecovery, AlertActionStyle.Default, true),
                    AlertAction.CancelAction(false)
                });

                var isRecover = await _alertService.Show(alert);

                if (isRecover)
                {
                    device = await CheckForPossibleBoxToRecover();
                }
            }

            if (device != null && device.State == DeviceState.Connected)
            {
                _device = device;
            }
            else
            {
                await _navigationService.Close(this);
            }
        }
        
        /// <summary>
        /// Scans for up to 10 seconds for devices advertising the single service UUID in dfuUUID,
        /// and the first DeviceDiscovered event cancels the token to end the scan early. A found
        /// device is connected only if the user agrees, and declining returns null. If nothing is
        /// found, an info alert is shown and null is returned.
        /// </summary>
        private async Task<IDevice> CheckForPossibleBoxToRecover()
        {
            // The Waiting scope lasts until the method returns, covering the scan, the prompts and
            // the connection.
            using var waiting = new Waiting(this);

            var adapter = _bluetoothLe.Adapter;
            var searchTimeoutToken = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            adapter.DeviceDiscovered += (sender, args) => { searchTimeoutToken.Cancel(); };
            var dfuUUID = new []{Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb")};
            await adapter.StartScanningForDevicesAsync(dfuUUID, cancellationToken: searchTimeoutToken.Token );
            // DiscoveredDevices may hold several devices, but only the first is used.
            var foundDevices = adapter.DiscoveredDevices;
            _isRecoveryMode = true;
            var device = foundDevices.FirstOrDefault();

            if (device != null)
            {
                var hintAlert = Alert.CreateYesNoAlert(null, Strings.DfuRecoveryBoxFoundMessage);
                var isRecovery = await _alertService.Show(hintAlert);

                if (!isRecovery)
                {
                    return null;
                }

                await adapter.ConnectToDeviceAsync(device);
            }
            else
            {
                var hintAlert = Alert.CreateInfoAlert(null, Strings.DfuRecoveryNoBoxFoundMessage);
                await _alertService.Show(hintAlert);
            }

            return device;
        }

        /// <summary>
        /// Private marker types that let CheckForPossibleFirmware's catch blocks choose a specific
        /// error alert.
        /// </summary>
        class FirmwareInvalidException : Exception
        {
        }

        class DownloadFirmwareVersionException : Exception
        {
            public DownloadFirmwareVersionException()
            {
            }

            public DownloadFirmwareVersionException(Exception inner) : base("Download Firmware version failed. See inner for details.", inner)
            {
            }
        }

        /// <summary>
        /// Clears an old download and reads the server version. Outside recovery mode it closes the
        /// screen when _boxService reports no newer version for _device. After the user accepts, it
        /// downloads and validates the firmware, stores it in _firmware and calls StartDFU. Every
        /// failure ends in an error alert and closing, with separate messages for invalid firmware,
        /// a failed or empty version lookup, and any other exception.
        /// </summary>
        private async Task CheckForPossibleFirmware()
        {
            try
            {
                // Check if Firmware.zip already exists
                if (await IsFirmwareOnDisk())
                    await DeleteFirmwareFromDisk();

                string version;
                
                using (var waiting = new Waiting(this))
                {
                    waiting.Text = Strings.WaitGettingVersion;

                    try
                    {
                        var firmwareVersion = await _apiService.GetFirmwareVersion();
                        version = firmwareVersion.Version;
                    }
                    catch (Exception ex)
                    {
                        // Wrapping the error lets the dedicated catch below show the
                        // download-failed message instead of the generic read-failed one.
                        throw new DownloadFirmwareVersionException(ex);
                    }
                    
                    // A null version is handled the same way as a failed request.
                    if (version == null)
                    {
                        // there is no firmware on the server
                        throw new DownloadFirmwareVersionException();
                    }
                }

                // if there is no new firmware available - close this viewmodel
                if (!_isRecoveryMode && ! await _boxService.NewVersionAvailable(_device))
                {
                    var alert = Alert.CreateInfoAlert(null, Strings.AlertLatestFirmwareInstalled);
                    await _alertService.Show(alert);
                    await _navigationService.Close(this);
                    return;
                }

                // new firmware is available - user can download
                var alert2 = Alert.CreateYesNoAlert(Strings.Info, Strings.AlertDownloadVersion + version);
                // The version string is appended to the localized message shown in this prompt.
                var userDidAllow = await _alertService.Show(alert2);

                if (userDidAllow == false)
                {
                    await _navigationService.Close(this);
                    return;
                }

                // download firmware
                using (var waiting = new Waiting(this))
                {
                    waiting.Text = Strings.WaitDownloadFirmware;

                    // The whole zip is loaded as one softdevice, bootloader and application
                    // package, and Valid is checked before it is kept.
                    var firmware = new DFUFirmware(await GetFirmwareFromApi(), DFUFirmwareType.SoftdeviceBootloaderApplication);

                    if (!firmware.Valid)
                        throw new FirmwareInvalidException();

                    // Ends the waiting scope before the firmware is stored and the transfer
                    // starts.
                    waiting.Dispose();

                    // set firmware
                    _firmware = firmware;
                }

                // start DFU
                StartDFU();
            }
            catch (FirmwareInvalidException)
            {
                var alert = Alert.CreateErrorAlert(Strings.Error, Strings.AlertFirmwareInvalid);
                await _alertService.Show(alert);
                await _navigationService.Close(this);
            }
            catch (DownloadFirmwareVersionException)
            {
                var alert = Alert.CreateErrorAlert(Strings.Error, Strings.AlertDownloadFirmwareFailed);
                await _alertService.Show(alert);
                await _navigationService.Close(this);
            }
            catch (Exception _)
            {
                var alert = Alert.CreateErrorAlert(Strings.Error, Strings.AlertReadFirmwareFailed);
                await _alertService.Show(alert);
                await _navigationService.Close(this);
            }
        }

        /// <summary>
        /// Computes _firstPartRatio, then builds a DFUServiceInitiator that uses this instance as
        /// both delegates and starts it. The returned controller is what the Pause, Resume and
        /// Abort commands act on.
        /// </summary>
        private void StartDFU()
        {
            if (_device == null)
                return;
            if (_firmware == null)
                return;

            // Calculate first part ratio
            if (_firmware.Parts > 1)
            {
                // Example: softdevice 100 KB, bootloader 20 KB and application 80 KB give (100 +
                // 20) / 200 = 0.6, so the first part fills StepProgress up to 0.6.
                _firstPartRatio = ((float) _firmware.Size.Softdevice + (float) _firmware.Size.Bootloader) /
                                  ((float) _firmware.Size.Softdevice + (float) _firmware.Size.Bootloader +
                                   (float) _firmware.Size.Application);
            }
            else
            {
                _firstPartRatio = 1;
            }
            
            // Start the DFU controller
            var initiator = new DFUServiceInitiator(_bluetoothLe, _device, _logProvider)
            {
                Delegate = this,
                ProgressDelegate = this,
                PacketReceiptNotificationParameter = 0
            };

            _dfuController = initiator.With(_firmware)
                .Start();

            // Command state and button visibility are bound to the view, so they are updated on
            // the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                StartCommand.RaiseCanExecuteChanged();
                AbortCommand.RaiseCanExecuteChanged();
                PauseCommand.RaiseCanExecuteChanged();
                StartVisible = false;
                PauseVisible = AbortVisible = true;
            });
        }

        /// <summary>
        /// Asks the user first. On yes, the controller aborts and the buttons return to the start
        /// layout. On no, Resume is called on the controller and visibility is left unchanged.
        /// </summary>
        private async Task AbortDFU()
        {
            var alert = Alert.CreateYesNoAlert(Strings.Warning, Strings.AlertAbortProcess);
            var response = await _alertService.Show(alert);
            if (response == true)
            {
                _dfuController?.Abort();
                StartCommand.RaiseCanExecuteChanged();
                AbortCommand.RaiseCanExecuteChanged();
                PauseCommand.RaiseCanExecuteChanged();
                StartVisible = true;
                PauseVisible = AbortVisible = false;
            }
            else
            {
                _dfuController?.Resume();
            }
        }

        /// <summary>
        /// Pauses the transfer and replaces pause and abort with the resume button. The visibility
        /// changes happen even when no controller exists.
        /// </summary>
        private void PauseDFU()
        {
            _dfuController?.Pause();
            ResumeCommand.RaiseCanExecuteChanged();
            AbortCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
            ResumeVisible = true;
            PauseVisible = AbortVisible = false;
        }

        /// <summary>
        /// Reverses PauseDFU: resumes the controller and shows pause and abort again.
        /// </summary>
        private void Resume()
        {
            _dfuController?.Resume();
            ResumeCommand.RaiseCanExecuteChanged();
            AbortCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
            ResumeVisible = false;
            PauseVisible = AbortVisible = true;
        }

        /// <summary>
        /// Each predicate requires a controller. Start also needs valid firmware, a device and the
        /// state Aborted, which DfuStateDidChange sets after completion.
        /// </summary>
        private bool CanExecuteResume() => _dfuController != null && _dfuController.Paused && !_dfuController.Aborted;
        private bool CanExecuteStart() => _dfuController != null && (_firmware != null && _firmware.Valid) && (_device != null) && _currentDfuState == DFUState.Aborted;
        private bool CanExecutePause() => _dfuController != null && _currentDfuState == DFUState.Uploading;
        private bool CanExecuteAbort() => _dfuController != null && (_currentDfuState != DFUState.Aborted || !(_currentDfuState == DFUState.Completed));

        /// <summary>
        /// Controller callback that records the state and refreshes all four commands. On Completed
        /// it resets the state to Aborted and runs FinishAndClose. On Failed it asks whether to
        /// restart: yes calls StartDFU again with the same _firmware and _device, and no deletes
        /// the download. The state text is written only after those awaits finish.
        /// </summary>
        public async void DfuStateDidChange(DFUState toState)
        {
            _currentDfuState = toState;
            ResumeCommand.RaiseCanExecuteChanged();
            StartCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
            AbortCommand.RaiseCanExecuteChanged();
            if (toState == DFUState.Completed)
            {
                _currentDfuState = DFUState.Aborted;
                await FinishAndClose();
            }

            if (toState == DFUState.Failed)
            {
                var alert = Alert.CreateYesNoAlert(Strings.ErrorUpdate, Strings.AlertRestartDfu);
                var isRestart = await _alertService.Show(alert);
                if (isRestart)
                {
                    StartDFU();
                }
                else
                {
                    await DeleteFirmwareFromDisk();
                }
            }

            // States with no case in DescriptionForState, such as Failed, give an empty text.
            var stateString = DescriptionForState(toState);

            DFUStateText = stateString;
        }

        /// <summary>
        /// Errors are only logged here, and no state or UI is changed.
        /// </summary>
        public void DfuError(DFUError? error, string message)
        {
            _log.Error($"DFUError occured. Message {message}, Error: {error}");
        }

        /// <summary>
        /// progress is a percentage for part forPart of outOf, with forPart counted from 1. Example
        /// with _firmware.Parts 2, _firstPartRatio 0.6, forPart 2 and progress 50: TotalProgress =
        /// (1 + 0.5) / 2 = 0.75, StepProgress = 0.6 + 0.4 * 0.5 = 0.8, and PartProgress = 0.5.
        /// </summary>
        public void DfuProgressDidChange(int forPart, int outOf, int progress, double currentSpeedBytesPerSecond,
            double avgSpeedBytesPerSecond)
        {
            CurrentPart = forPart;
            TotalParts = outOf;
            CurrentSpeed = currentSpeedBytesPerSecond;
            AvgSpeed = avgSpeedBytesPerSecond;
            _partsCompleted = forPart - 1;
            // Divides by _firmware.Parts rather than outOf, so _firmware must be set whenever
            // progress arrives.
            TotalProgress = (_partsCompleted + progress / 100f) / _firmware.Parts;

            // Earlier parts and single-part firmware map into the range 0 to _firstPartRatio, and
            // the last part of a multi-part update fills the rest.
            if (forPart < outOf || outOf == 1)
            {
                StepProgress = _firstPartRatio * progress / 100f;
            }
            else
            {
                StepProgress = _firstPartRatio + (1.0f - _firstPartRatio) * progress / 100f;
            }

            PartProgress = progress / 100f;
            // Bytes per second divided by 1024 with one decimal, so 2048 B/s shows as 2.0 KB/s.
            AverageSpeedText = string.Format($"{(avgSpeedBytesPerSecond / 1024.0):0.0} KB/s");
            // Reads the backing fields that CurrentPart and TotalParts set a few lines above.
            PartProgressText = Strings.PartProgress + $"({_currentPart} / {_totalParts}):";
        }

        /// <summary>
        /// Any exception during the lookup is treated as no file, so the method returns false
        /// instead of throwing.
        /// </summary>
        private static async Task<bool> IsFirmwareOnDisk()
        {
            try
            {
                var folder = await FileSystem.Current.LocalStorage
                    .CreateFolderAsync("Firmware", CreationCollisionOption.OpenIfExists);
                var file = await folder.GetFileAsync("firmware.zip");

                return file != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the Firmware folder if needed and then deletes the whole folder, not only
        /// firmware.zip.
        /// </summary>
        private static async Task DeleteFirmwareFromDisk()
        {
            var folder = await FileSystem.Current.LocalStorage
            .CreateFolderAsync("Firmware", CreationCollisionOption.OpenIfExists);
            await folder.DeleteAsync();
        }

        private static string DescriptionForState(DFUState state)
        {
            switch (state)
            {
                case DFUState.Connecting:
                    return Strings.DfuStateConnecting;

                case DFUState.Starting:
                    return Strings.DfuStateStarting;

                case DFUState.Enabling:
                    return Strings.DfuStateEnabling;

                case DFUState.Uploading:
                    return Strings.DfuStateUploading;

                case DFUState.Disconnecting:
                    return Strings.DfuStateDisconnecting;

                case DFUState.Completed:
                    return Strings.DfuStateCompleted;

                case DFUState.Aborted:
                    return Strings.DfuStateAborted;
            }

            return "";
        }

        /// <summary>
        /// Deletes the download and drops the controller first. It then reinitializes box auto
        /// start, shows the success alert and closes the screen.
        /// </summary>
        private async Task FinishAndClose()
        {
            await DeleteFirmwareFromDisk();
            _dfuController = null;

            var alert = Alert.CreateInfoAlert(Strings.Info, Strings.AlertFirmwareSuccess);
            await _boxService.InitializeAutoStart();
            await _alertService.Show(alert);
            await _navigationService.Close(this);
        }
    }
}
