/*
 * Backs an offline map screen that shows the track of the current box's GPS sensor and lets the
 * user switch the box alarm on and off. Update re-reads the demo flag, picks the GPS sensor from
 * the current or demo box and then refreshes the alarm state. A nested Source fills the same
 * Coordinates list instance that the view model exposes. Its OnUpdate callback recomputes the GPS
 * status and raises Coordinates and GpsCoordinate. Setting IsActivated starts an asynchronous
 * round trip to the box, after which UpdateAlarm writes the box's reported state back into
 * IsActivated and CanSetAlarm.
 */
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.SelmeliaBox;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.SelmeliaBox.Fake;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{

    public class OfflineMapModel : BaseViewModel, IMapModel
    {

        private readonly IAlertService _alertService;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IDeviceService _deviceService;
        private readonly ISelmeliaApiService _selmeliaApiService;

        public OfflineMapModel(
            IAlertService alertService,
            ISelmeliaBoxService selmeliaBoxService,
            IDeviceService deviceService,
            ISelmeliaApiService selmeliaApiService
            )
        {
            _alertService = alertService;
            _selmeliaBoxService = selmeliaBoxService;
            _deviceService = deviceService;
            _selmeliaApiService = selmeliaApiService;
        }

        /// <summary>
        /// The current box may be null, so each use of it below falls back with ?. and ?? false.
        /// </summary>
        private ISelmeliaBox SelmeliaBox => _selmeliaBoxService.CurrentBox;

        /// <summary>
        /// GpsCoordinate returns this while no coordinate has arrived, so the map always has a
        /// position.
        /// </summary>
        private static readonly Coordinate DefaultCoordinate = new Coordinate(51.0680319151917, 13.7599484634338);
        /// <summary>
        /// Source shares this list object and clears and appends to it in place. Because the
        /// reference stays the same, those changes are announced through OnUpdate rather than
        /// through this setter.
        /// </summary>
        private List<Coordinate> _coordinates = new List<Coordinate>();
        public List<Coordinate> Coordinates
        {
            get => _coordinates;
            set
            {
                // Replacing the list changes its last entry, so GpsCoordinate is raised along with
                // it.
                if (SetProperty(ref _coordinates, value))
                    RaisePropertyChanged(() => GpsCoordinate);
            }
        }

        private string _gpsAvailableInfo;

        public string GpsAvailableInfo
        {
            get => _gpsAvailableInfo;
            set
            {
                // GpsIsNotAvailable is derived from this text, so it is raised whenever the text
                // changes.
                if (SetProperty(ref _gpsAvailableInfo, value))
                    RaisePropertyChanged(() => GpsIsNotAvailable);
            }
        }

        /// <summary>
        /// An empty string, set once a GPS value exists, means GPS is available; any status message
        /// means it is not.
        /// </summary>
        public bool GpsIsNotAvailable => !string.IsNullOrEmpty(GpsAvailableInfo);

        private bool _canSetAlarm;
        public bool CanSetAlarm
        {
            get => _canSetAlarm;
            set
            {
                if (SetProperty(ref _canSetAlarm, value))
                {
                    // The toggle command's CanExecute reads this flag, so the command is told to
                    // query it again.
                    ToggleIsActivatedCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The last entry is the newest because Source appends; an empty or null list gives
        /// DefaultCoordinate.
        /// </summary>
        public Coordinate GpsCoordinate => Coordinates?.LastOrDefault() ?? DefaultCoordinate;


        private bool _isActivated;
        public bool IsActivated
        {
            get => _isActivated;
            set
            {
                if (SetProperty(ref _isActivated, value))
                {
                    // This runs on every change, including the ones UpdateAlarm copies from the
                    // box. Those calls end early in ChangeAlarmSetting because the value already
                    // matches the box.
                    HandleChangedAlarmSetting();
                }
            }
        }

        private bool _shouldFollowPin = true;
        public bool ShouldFollowPin
        {
            get => _shouldFollowPin;
            set => SetProperty(ref _shouldFollowPin, value);
        }

        private IMvxCommand _toggleIsActivatedCommand;
        public IMvxCommand ToggleIsActivatedCommand
        {
            // The command is created once and cached, so RaiseCanExecuteChanged from CanSetAlarm
            // reaches the instance the view bound to.
            get => _toggleIsActivatedCommand
                ?? (_toggleIsActivatedCommand
                = new MvxCommand(HandleToggleIsActivatedCommand, CanHandleToggleIsActivatedCommand));
        }

        private IMvxCommand _centerMapCommand;
        public IMvxCommand CenterMapCommand
        {
            get => _centerMapCommand
                ?? (_centerMapCommand
                = new MvxCommand(CenterMapMethod));
        }

        public bool ShowDemoModeHint => _selmeliaBoxService.IsDemoMode;

        public void Update()
        {
            // ShowDemoModeHint is computed and is not raised anywhere else in this class, so it is
            // refreshed here before the instruments and alarm.
            RaisePropertyChanged(() => ShowDemoModeHint);
            ReloadInstruments();
            UpdateAlarm();
        }

        private bool _updateData;
        public bool UpdateData
        {
            get => _updateData;
            set
            {
                // The value is stored even when no Source exists yet, so a Source built later in
                // ReloadInstruments starts with it; an existing Source gets it forwarded.
                _updateData = value;
                if (_source != null)
                    _source.UpdateData = value;
            }
        }

        /// <summary>
        /// async void because it is started from a property setter; ChangeAlarmSetting catches
        /// and logs failures of setting the alarm itself.
        /// </summary>
        private async void HandleChangedAlarmSetting()
        {
            // The Waiting scope is held until the box call and the alert have finished, and it is
            // disposed even if they throw.
            using (new Waiting(this))
            {
                await ChangeAlarmSetting();
            }
        }

        /// <summary>
        /// The method compares against the box state rather than the previous value, so writes from
        /// UpdateAlarm do not resend the same setting; a missing box counts as off.
        /// </summary>
        private async Task ChangeAlarmSetting()
        {
            //Only send to box if there is a change
            if (IsActivated == (_selmeliaBoxService.CurrentBox?.IsAlarmActivated ?? false))
                return;
            try
            {
                if (IsActivated)
                {
                    // Push activation is attempted only when switching on, and before the box is
                    // told.
                    await _deviceService.TryActivatePush();
                }
                await _selmeliaBoxService.SetIsAlarmActivated(IsActivated);
                await _alertService.Show(Alert.CreateInfoAlert(Strings.AlertAlarmNotificationConfirmTitle, string.Format(_isActivated ? Strings.AlertAlarmActivated : Strings.AlertAlarmDeactivated)));
            }
            catch (System.Exception e)
            {
                // Failures are logged and not rethrown, because the caller is async void.
                App.Log.Error(e, "Set alarm failed");
            }
            // Re-reading the box afterwards makes the toggle and CanSetAlarm reflect what the box
            // reports, after a success or a failure.
            UpdateAlarm();
        }

        private void UpdateAlarm()
        {
            // Setting the alarm needs both a connected box and an authenticated API session.
            CanSetAlarm = (this.SelmeliaBox?.IsConnected ?? false) && _selmeliaApiService.IsAuthenticated;
            IsActivated = this.SelmeliaBox?.IsAlarmActivated ?? false;
            App.Log.Trace($"Set alarm to {_isActivated}");
        }

        private void HandleToggleIsActivatedCommand()
        {
            IsActivated = !IsActivated;
        }
        private bool CanHandleToggleIsActivatedCommand()
        {
            return CanSetAlarm;
        }

        private void CenterMapMethod()
        {
            ShouldFollowPin = true;
            // Raising GpsCoordinate again, even when it is unchanged, lets a bound map re-center
            // on the current pin.
            RaisePropertyChanged(() => GpsCoordinate);
        }

        //handle Sensors
        private GpsCoordinateSensor _gpsCoordinateSensor;
        /// <summary>
        /// Kept so that a later ReloadInstruments can tell whether the sensor's cache changed; it
        /// is null when no GPS sensor is found.
        /// </summary>
        private Source _source;

        private void ReloadInstruments()
        {
            // Falls back to the demo box when no real box is current, and to an empty list when
            // there are no sensors.
            var sensors = _selmeliaBoxService.CurrentBoxOrDemoBox?.Sensors ?? new List<Bluetooth.Definitions.Sensors.Bases.ISensor>();
            // Connected GPS sensors sort first because true orders above false when descending;
            // the result is null when there is none.
            _gpsCoordinateSensor = (GpsCoordinateSensor)sensors.Where(x => x.SensorType == selmelia.Contracts.Enums.SensorTypeOption.GpsCoordinates)
                    .OrderByDescending(s => s.IsConnected)
                    .FirstOrDefault();

            if (_gpsCoordinateSensor != null)
            {
                // A new Source clears the shared Coordinates list, so one is built only when the
                // sensor's cache is a different object. Repeated Update calls with the same cache
                // keep the collected track.
                if (!Equals(_gpsCoordinateSensor.Cache, _source?.Cache))
                {
                    _source = new Source(_gpsCoordinateSensor.Cache, Coordinates, _selmeliaBoxService.IsDemoMode)
                    {
                        UpdateData = UpdateData,
                        OnUpdate = () =>
                        {
                            UpdateGpsState();
                            // The list was changed in place, so its property is raised by hand.
                            RaisePropertyChanged(() => Coordinates);
                            RaisePropertyChanged(() => GpsCoordinate);
                        }
                    };
                }
            }
            else
            {
                _source = null;
            }

            // Runs on both paths, so the status text is current even before any coordinate
            // arrives.
            UpdateGpsState();
        }

        /// <summary>
        /// Picks the status in priority order: no box or a disconnected box, then a GPS sensor not
        /// connected to the box, then a signal search. A sensor value clears the message.
        /// </summary>
        private void UpdateGpsState()
        {
            //Handle GPS Available
            if (_gpsCoordinateSensor?.Value == null)
            {
                if (_selmeliaBoxService.CurrentBox == null || !_selmeliaBoxService.CurrentBox.IsConnected)
                    GpsAvailableInfo = Strings.GpsSensorNoBox;
                else
                {
                    if (!_selmeliaBoxService.CurrentBox.IsConnectedToSensor(selmelia.Contracts.Enums.SensorTypeOption.GpsCoordinates))
                        GpsAvailableInfo = Strings.GpsSensorNotConnected;
                    else
                        GpsAvailableInfo = Strings.GpsSensorSignalSearching;
                }
            }
            else
            {
                GpsAvailableInfo = string.Empty;
            }
        }


        /// <summary>
        /// Feeds coordinates from the sensor's raw value cache into the view model's list.
        /// </summary>
        private class Source : CoordinatesTimedSource
        {
            private readonly List<Coordinate> _coordinatesToUpdate;
            private readonly bool _isDemoModus;
            public System.Action OnUpdate;

            public Source(RawValueCache rawValueCache, List<Coordinate> coordinatesToUpdate, bool isDemoModus)
                : base(rawValueCache)
            {
                _coordinatesToUpdate = coordinatesToUpdate;
                // Clearing here drops the track of any previous sensor before new points arrive.
                _coordinatesToUpdate.Clear();
                _isDemoModus = isDemoModus;
            }
            protected override void AddCoordinates(List<Coordinate> coordinates)
            {
                _coordinatesToUpdate.AddRange(coordinates);
                // In demo mode, once the list exceeds ValueCount entries, the oldest ValueCount
                // entries are removed. If ValueCount were 10, eleven entries would drop to one.
                if (_isDemoModus && _coordinatesToUpdate.Count > DemoGpsCoordinateSensor.ValueCount)
                    _coordinatesToUpdate.RemoveRange(0, DemoGpsCoordinateSensor.ValueCount);
                // This is invoked after every batch, and it is the only way the view model learns
                // about the change.
                OnUpdate?.Invoke();
            }
        }
    }
}
