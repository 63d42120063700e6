/*
 * Lets the user edit one stored sensor's display name, value range and caution range, converting
 * between stored values and the display unit. Initialize loads the sensor and its type's
 * configuration inside a read-only scope and fills the bound properties. The min/max setters keep
 * ValueMin and ValueMax at least ValuesMinRange apart and adjust the caution range whenever the
 * value range moves. Edited values are written back by SaveAsync, from the save command and
 * whenever the view disappears, after which the box service reloads that sensor's configuration.
 * Delete is allowed only outside demo mode and when no current or demo box reports a connection to
 * this sensor type, and it is re-checked on every sensor configuration change message.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Model;
using selmelia.Core.Model.Sensor;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using selmelia.Core.Helpers;
using selmelia.Core.Messages;

namespace selmelia.Core.ViewModels.Settings
{
    public class SensorSettingsDetailViewModel : BaseViewModel<SensorSettingsDetailViewModel.NavigationParameters>
    {
        /// <summary>
        /// Carries the database id of the sensor to edit; Initialize, SaveAsync and the delete
        /// handler all look the sensor up by it.
        /// </summary>
        public class NavigationParameters
        {
            public Int32 Id { get; set; }
        }

        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAlertService _alertService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ISyncService _syncService;

        private IMvxCommand _saveCommand;
        private IMvxCommand _resetCommand;
        private IMvxCommand _deleteCommand;

        public SensorSettingsDetailViewModel(
            IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository,
            ISelmeliaBoxService selmeliaBoxService,
            IAlertService alertService,
            IMvxNavigationService navigationService,
            IMvxMessenger messenger,
            ISyncService syncService)
        {
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _selmeliaBoxService = selmeliaBoxService;
            _alertService = alertService;
            _navigationService = navigationService;
            _syncService = syncService;

            // Kept in a field so ViewDestroy can dispose it; messages are delivered on the main
            // thread and only re-evaluate whether delete is allowed.
            _selmeliaBoxSensorConfigChangedSubscription = messenger.SubscribeOnMainThread<SelmeliaBoxSensorConfigChangedMessage>(HandleSelmeliaBoxSensorConfigChangedMessage);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            _selmeliaBoxSensorConfigChangedSubscription.Dispose();
        }

            /// <summary>
            /// Each command is created on first access and then cached, so bindings keep getting
            /// the same instance and DeleteCommand's CanExecute refresh reaches them.
            /// </summary>
            public IMvxCommand SaveCommand => _saveCommand ?? (_saveCommand = new MvxAsyncCommand(HandleSaveCommand));
        public IMvxCommand FactorySettingsCommand => _resetCommand ?? (_resetCommand = new MvxAsyncCommand(HandleResetCommand));
        public IMvxCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new MvxAsyncCommand(HandleDeleteCommand, canExecute: CanHandleDeleteCommand));

        /// <summary>
        /// Shows the user's own name when one is set, otherwise the sensor type's display name.
        /// </summary>
        public String Heading => !String.IsNullOrEmpty(SensorNamedByUser) ? SensorNamedByUser : SensorName;

        #region ThumTextFormat

        private String _thumbTextFormat;

        /// <summary>
        /// Numeric format string for the slider thumb labels, e.g. "F1" when the type's
        /// configuration asks for one fraction digit.
        /// </summary>
        public String ThumbTextFormat
        {
            get => _thumbTextFormat;
            set => SetProperty(ref _thumbTextFormat, value);
        }

        #endregion


        #region SensorId

        private String _sensorId;

        public String SensorId
        {
            get => _sensorId;
            set => SetProperty(ref _sensorId, value);
        }

        private readonly MvxSubscriptionToken _selmeliaBoxSensorConfigChangedSubscription;

        /// <summary>
        /// Hidden for the miles transmitter type and while the box service runs in demo mode.
        /// </summary>
        public Boolean SensorIdShow => this.SensorType != SensorTypeOption.MilesTransmitter && !_selmeliaBoxService.IsDemoMode;

        #endregion

        #region ValueStep

        private float _valuesStepValue;

        public float ValuesStepValue
        {
            get => _valuesStepValue;
            set => SetProperty(ref _valuesStepValue, value);
        }

        #endregion

        #region CautionStep

        private float _cautionStepValue;

        public float CautionStepValue
        {
            get => _cautionStepValue;
            set => SetProperty(ref _cautionStepValue, value);
        }

        #endregion

        #region MinRange

        /// <summary>
        /// Smallest allowed distance between ValueMin and ValueMax in display units; enforced by
        /// those two setters and, through _valuesMinRange, also used by the caution setters.
        /// </summary>
        private float _valuesMinRange;

        public float ValuesMinRange
        {
            get => _valuesMinRange;
            set => SetProperty(ref _valuesMinRange, value);
        }

        #endregion

        #region CautionMinRange

        /// <summary>
        /// Smallest caution span; the caution setters compare against it, and the value setters
        /// reset the caution range to the full value range once the span drops to it or below.
        /// </summary>
        private float _cautionMinRange;

        public float CautionMinRange
        {
            get => _cautionMinRange;
            set => SetProperty(ref _cautionMinRange, value);
        }

        #endregion

        #region Headline

        /// <summary>
        /// RPM gets its own unit text; every other type takes the unit text for the unit chosen in
        /// the app settings.
        /// </summary>
        public String SliderValueHeader => String.Format(Strings.SettingsSensorSettingsSliderValueDescription, this.SensorType == SensorTypeOption.Rpm ? Strings.UnitRPMDigital : this.SensorType.UnitText(selmelia.Core.Helpers.Settings.Unit));
        public String SliderCautionHeader => String.Format(Strings.SettingsSensorSettingsSliderCautionDescription, this.SensorType == SensorTypeOption.Rpm ? Strings.UnitRPMDigital : this.SensorType.UnitText(selmelia.Core.Helpers.Settings.Unit));

        #endregion

        #region RangeValueMax

        /// <summary>
        /// Upper end of the value slider's track; a change to either end raises ValueRange so the
        /// bound two-element array is read again.
        /// </summary>
        private Double _rangeValueMax;

        public Double RangeValueMax
        {
            get => _rangeValueMax;
            set
            {
                if (SetProperty(ref _rangeValueMax, value))
                    RaisePropertyChanged(() => ValueRange);
            }
        }

        #endregion


        #region RangeValueMin

        private Double _rangeValueMin;

        public Double RangeValueMin
        {
            get => _rangeValueMin;
            set
            {
                if (SetProperty(ref _rangeValueMin, value))
                    RaisePropertyChanged(() => ValueRange);
            }
        }

        #endregion

        #region Sensor Name

        private String SensorName => SensorType.ToDisplayString();

        #endregion

        #region SensorType

        private SensorTypeOption _sensorType;

        public SensorTypeOption SensorType
        {
            get => _sensorType;
            set
            {
                if (SetProperty(ref _sensorType, value))
                    RaisePropertyChanged(() => SensorName);
            }
        }

        #endregion

        #region ValueRange

        /// <summary>
        /// A new array [min, max] is built on every read, so consumers must re-read it after a
        /// ValueRange notification.
        /// </summary>
        public Double[] ValueRange => new[] { RangeValueMin, RangeValueMax };

        #endregion

        #region CautionRange

        /// <summary>
        /// The caution slider's track is the chosen value range itself, so changing ValueMin or
        /// ValueMax moves the caution track.
        /// </summary>
        public Double[] CautionRange => new[] { ValueMin, ValueMax };

        #endregion

        #region Value Max

        private Double _valueMax;

        public Double ValueMax
        {
            get => _valueMax;
            set
            {
                // Equals skips all work, including the caution adjustments, when the value is
                // unchanged.
                if (Equals(_valueMax, value)) return;

                // If the new maximum would sit ValuesMinRange or less above the current minimum,
                // it is pushed to min + ValuesMinRange; e.g. min 10, range 5, requested 12 gives
                // 15.
                if (CheckMinRangeBetweenMinMax(_valueMin, value, ValuesMinRange))
                {
                    _valueMax = _valueMin + _valuesMinRange;
                }
                else
                {
                    _valueMax = value;
                }

                // The caution maximum goes through its own setter so it does not exceed the new
                // maximum; if the caution span then is at or below CautionMinRange, the caution
                // range is reset to the whole value range.
                CautionMax = Math.Min(_valueMax, CautionMax);
                if (_cautionMax - _cautionMin <= CautionMinRange)
                {
                    CautionMax = ValueMax;
                    CautionMin = ValueMin;
                }

                // Notifications are raised by hand because the backing fields were written
                // directly instead of through SetProperty.
                RaisePropertyChanged(() => CautionMax);
                RaisePropertyChanged(() => CautionMin);
                RaisePropertyChanged(() => ValueMax);
                RaisePropertyChanged(() => CautionRange);
            }
        }

        #endregion

        #region Value Min

        private Double _valueMin;

        public Double ValueMin
        {
            get => _valueMin;
            set
            {
                if (Equals(_valueMin, value)) return;

                // Mirror of ValueMax: a minimum too close to the maximum is pulled down to max -
                // ValuesMinRange, e.g. max 100, range 5, requested 98 gives 95.
                if (CheckMinRangeBetweenMinMax(value, _valueMax, ValuesMinRange))
                {
                    _valueMin = _valueMax - _valuesMinRange;
                }
                else
                {
                    _valueMin = value;
                }

                CautionMin = Math.Max(value, CautionMin);
                // Same fallback as in ValueMax: a caution span at or below CautionMinRange becomes
                // the full value range.
                if (_cautionMax - _cautionMin <= CautionMinRange)
                {
                    CautionMax = ValueMax;
                    CautionMin = ValueMin;
                }

                RaisePropertyChanged(() => ValueMin);
                RaisePropertyChanged(() => CautionMax);
                RaisePropertyChanged(() => CautionMin);
                RaisePropertyChanged(() => CautionRange);
            }
        }

        /// <summary>
        /// True when the pair is too close, i.e. max - min is at or below minRange; equality counts
        /// as too close.
        /// </summary>
        bool CheckMinRangeBetweenMinMax(Double min, Double max, Double minRange)
        {
            return (max - min <= minRange);
        }
        #endregion

        #region Caution Min

        private Double _cautionMin;

        public Double CautionMin
        {
            get => _cautionMin;
            set
            {
                if (Equals(_cautionMin, value)) return;

                // Three cases: a value far enough below _cautionMax is taken as is; otherwise the
                // minimum becomes _cautionMax - _valuesMinRange if that stays at or above
                // ValueMin; failing that, the value is kept and CautionMax is pushed up. Example:
                // max 50, both ranges 5, ValueMin 0, requested 48 gives 45.
                if (!CheckMinRangeBetweenMinMax(value, _cautionMax, CautionMinRange))
                {
                    _cautionMin=value;
                }
                else if(_cautionMax - _valuesMinRange >= ValueMin )
                {
                    _cautionMin = _cautionMax-_valuesMinRange;
                }
                else
                {
                    _cautionMin = value;
                    // Goes through the CautionMax setter, which raises its own notification.
                    CautionMax = _cautionMin + _valuesMinRange;
                }
                
                // Only CautionMin is raised here; CautionMax notifies for itself when it changes
                // above.
                RaisePropertyChanged(() => CautionMin);
            }
        }

        #endregion

        #region Caution Max

        private Double _cautionMax;


 
        public Double CautionMax
        {
            get => _cautionMax;
            set
            {
                if (Equals(_cautionMax, value)) return;

                // Mirror of CautionMin: too close to _cautionMin, the maximum becomes _cautionMin
                // + _valuesMinRange when that stays at or below ValueMax, e.g. min 20, ranges 5,
                // ValueMax 100, requested 22 gives 25; otherwise the value is kept and CautionMin
                // is pulled down.
                if (!CheckMinRangeBetweenMinMax(_cautionMin, value, CautionMinRange))
                {
                    _cautionMax = value;
                }
                else if (_cautionMin + _valuesMinRange <= ValueMax)
                {
                    _cautionMax = _cautionMin + _valuesMinRange;
                }
                else
                {
                    _cautionMax = value;
                    CautionMin = _cautionMax - _valuesMinRange;
                }


                
                RaisePropertyChanged(() => CautionMax);
            }
        }

        #endregion

        #region SensorName

        /// <summary>
        /// Placeholder for the name entry: the type's display name, which Heading also falls back
        /// to.
        /// </summary>
        public String SensorNamedByUserHint => SensorName;

        private String _sensorNamedByUser;

        public String SensorNamedByUser
        {
            get => _sensorNamedByUser;
            set => SetProperty(ref _sensorNamedByUser, value);
        }
        #endregion

        #region CanHandleDelete

        /// <summary>
        /// Holds the last result of CanHandleDeleteCommand so the view can bind to it.
        /// </summary>
        private Boolean _canHandleDelete;

        public Boolean CanHandleDelete
        {
            get => _canHandleDelete;
            set => SetProperty(ref _canHandleDelete, value);
        }

        #endregion

        public override async Task Initialize()
        {
            // Read-only scope: the entity is only read here; changes are written later by
            // SaveAsync in its own scope.
            using (_scopeFactory.CreateReadOnly())
            {
                var sensor = await _vehicleDataRepository.GetSensorAsync(Parameter.Id);
                var sensorConfig = sensor.SensorConfig;

                SensorType = sensor.SensorType;
                SensorNamedByUser = sensor.SensorNamedByUser;
                SensorId = sensor.SensorId.ToString();
                var configuration = SensorConfigurationDetail.Get(sensor.SensorType);

                ThumbTextFormat = $"F{configuration.FractionDigits}";

                // Steps and ranges are differences, so the unit's zero point is taken off.
                double Difference(double value) => value.ToOtherIfNeeded(SensorType) - 0d.ToOtherIfNeeded(SensorType);
                ValuesStepValue = (float)Difference(configuration.ValuesStepValue);
                CautionStepValue = (float)Difference(configuration.CautionStepValue);
                ValuesMinRange = (float)Difference(configuration.ValuesMinRange);
                CautionMinRange = (float)Difference(configuration.CautionMinRange);

                var increment = configuration.IncrementLowRange;
                // The track starts below MinValue by as many whole increments as fit above the
                // lowest measurable value (MinMeasurement scaled by UnitConverterValue); e.g.
                // MinValue 10, lowest 0, increment 4: floor(10 / 4) = 2, start 2. Max(0, …) keeps
                // the count from going negative.
                var count = Math.Floor(Math.Max(0,sensorConfig.MinValue - sensorConfig.MinMeasurement * sensorConfig.UnitConverterValue) / increment);

                RangeValueMin = (sensorConfig.MinValue - increment * count).ToOtherIfNeeded(SensorType);

                // Same on the upper side, e.g. MaxValue 90, highest measurable 100, increment 4:
                // floor(10 / 4) = 2, so the track ends at 98.
                var count2 = Math.Floor(Math.Max(0,sensorConfig.MaxMeasurement * sensorConfig.UnitConverterValue - sensorConfig.MaxValue) / increment);

                RangeValueMax = (sensorConfig.MaxValue + increment * count2).ToOtherIfNeeded(SensorType);

                // Order matters because each setter clamps against fields set before it; the
                // caution values are first limited to the sensor's own value range while still in
                // stored units.
                ValueMax = sensor.MaxValue.ToOtherIfNeeded(SensorType);
                ValueMin = sensor.MinValue.ToOtherIfNeeded(SensorType);
                CautionMin = Math.Max(sensor.MinValue,sensor.CautionMin).ToOtherIfNeeded(SensorType);
                CautionMax = Math.Min(sensor.MaxValue,sensor.CautionMax).ToOtherIfNeeded(SensorType);
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            // Leaving the view persists the current values even without the save command.
            StartSave();
        }

        /// <summary>
        /// async void so the synchronous ViewDisappearing can start it; exceptions are caught and
        /// logged here because nothing awaits this method.
        /// </summary>
        private async void StartSave()
        {
            try
            {
                await SaveAsync();
            }
            catch (Exception ex)
            {
                App.Log.Error(ex, "Save failed " + ex.StackTrace + " " + ex.Message);
            }
        }
        private async Task SaveAsync()
        {
            // Writable scope; the sensor is fetched again because the read-only scope from
            // Initialize is gone.
            using (var scope = _scopeFactory.Create())
            {
                var sensorEntity = await _vehicleDataRepository.GetSensorAsync(Parameter.Id);
                // A missing sensor ends the save without reloading the box configuration.
                if (sensorEntity == null)
                    return;
                // The UserSensor starts with the stored values and only the fields set by MapTo
                // change before they are copied back to the entity.
                var sensor = new UserSensor(sensorEntity);

                MapTo(sensor);
                sensor.MapValuesTo(sensorEntity);
                // Stamps the owning vehicle as changed, in UTC.
                sensorEntity.Vehicle.UpdatedAt = DateTime.UtcNow;

                await scope.SaveChangesAsync();
            }

            // Runs only after the changes have been saved and the scope disposed.
            await _selmeliaBoxService.ReloadSensorConfiguration(Parameter.Id);
        }

        private async Task HandleSaveCommand()
        {
            using (new Waiting(this))
            {
                await SaveAsync();
                // SyncAsync is started without being awaited, so closing does not wait for it.
                _syncService.SyncAsync();
            }
            await CloseAsync();
        }

        /// <summary>
        /// Display-unit values are converted back with ToSiIfNeeded before they reach the entity.
        /// </summary>
        private void MapTo(UserSensor sensor)
        {
            sensor.Id = Parameter.Id;
            sensor.SensorType = SensorType;
            sensor.MaxValue = ValueMax.ToSiIfNeeded(SensorType);
            sensor.MinValue = ValueMin.ToSiIfNeeded(SensorType);
            sensor.CautionMax = CautionMax.ToSiIfNeeded(SensorType);
            sensor.CautionMin = CautionMin.ToSiIfNeeded(SensorType);
            sensor.SensorNamedByUser = SensorNamedByUser;
        }

        private void HandleSelmeliaBoxSensorConfigChangedMessage(SelmeliaBoxSensorConfigChangedMessage obj)
        {
            // Re-evaluates CanHandleDeleteCommand, which also refreshes CanHandleDelete.
            DeleteCommand.RaiseCanExecuteChanged();
        }

        private async Task HandleResetCommand()
        {
            using (_scopeFactory.CreateReadOnly())
            {
                // Loads the defaults for the current type; nothing is written to the database
                // here, the reset values are stored by the next SaveAsync on save or when the view
                // disappears.
                var sensorConfig = await _vehicleDataRepository.GetSensorConfigBySensorTypeAsync(SensorType);
                if (sensorConfig == null)
                    throw new ArgumentNullException(nameof(sensorConfig));

                SensorType = sensorConfig.SensorType;                
                ValueMax = sensorConfig.MaxValue.ToOtherIfNeeded(SensorType);
                ValueMin = sensorConfig.MinValue.ToOtherIfNeeded(SensorType);
                // Assigned again because the first assignment was clamped against the previous minimum.
                ValueMax = sensorConfig.MaxValue.ToOtherIfNeeded(SensorType);
                // A missing caution default falls back to the value limit, and the result is kept
                // within the default value range before conversion.
                CautionMax = Math.Min(sensorConfig.MaxValue,sensorConfig.CautionMax ?? sensorConfig.MaxValue).ToOtherIfNeeded(SensorType);
                CautionMin = Math.Max(sensorConfig.MinValue,sensorConfig.CautionMin ?? sensorConfig.MinValue).ToOtherIfNeeded(SensorType);
                // An empty name makes Heading fall back to the type's display name.
                SensorNamedByUser = string.Empty;
            }
            await _syncService.SyncAsync();
        }

        private Boolean CanHandleDeleteCommand()
        {
            // In demo mode delete is refused and CanHandleDelete keeps its previous value.
            if (_selmeliaBoxService.IsDemoMode)
                return false;

            // A type the current or demo box is connected to cannot be deleted; with no box at all
            // the type counts as not connected.
            var show = !(_selmeliaBoxService.CurrentBoxOrDemoBox?.IsConnectedToSensor(SensorType) ?? false) && _sensorType != SensorTypeOption.MilesTransmitter;

            // Set here so the bound flag follows every CanExecute check.
            CanHandleDelete = show;

            return show;
        }

        private async Task HandleDeleteCommand()
        {
            // Asks for confirmation first; a false result cancels without touching the database.
            var alert = Alert.CreateDeleteAlert(Strings.SettingsSensorDetailDeleteAlertTitle, string.Format(Strings.SettingsSensorDetailDeleteAlertMessage, SensorType.ToDisplayString()));
            var result = await _alertService.Show<Boolean>(alert);
            if (!result)
                return;

            using (var scope = _scopeFactory.Create())
            {
                // Removal is committed in its own scope before the box reloads the configuration
                // for this id and the view closes.
                await _vehicleDataRepository.RemoveSensorAsync(Parameter.Id);
                await scope.SaveChangesAsync();
            }

            await _selmeliaBoxService.ReloadSensorConfiguration(Parameter.Id);
            App.Log.Trace($"User deleted sensor {SensorType}");
            await _navigationService.Close(this);
        }
    }
}
