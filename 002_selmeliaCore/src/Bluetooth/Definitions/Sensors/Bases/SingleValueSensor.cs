/*
 * Turns each characteristic payload into one integer raw value, holds back doubtful readings, and
 * converts accepted ones through the sensor config. It then caches each accepted value, updates
 * the caution state and raises ValueChanged. The path runs CharacteristicValueUpdated,
 * ReadRawValue, the RawValue setter and SetRawValue, which either applies the value or parks it in
 * DelayRawValue. A parked value is applied after FilterDelayTime unless an equal or accepted value
 * cancels it first. Caution alarms go to the caution service on the main thread, but only after
 * the first five seconds following the first value.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Contracts;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model.Config;
using selmelia.Core.Model.Diagram;
using selmelia.Core.Model.Sensor;
using selmelia.Core.Services;
using selmelia.Data.Entities;
using JetBrains.Annotations;
using MvvmCross;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Color = selmelia.Core.Model.Color;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public abstract class SingleValueSensor<TDefinition> : Sensor<TDefinition>, ICautionSensor, IDiagramSensor
        where TDefinition : CharacteristicDefinition
    {
        private RawValueCache _cache;
        private int? _rawValue;
        private CautionOption? _caution;
        /// <summary>
        /// True while an alarm was held back by the startup window; it lets the Caution setter call
        /// MakeCaution again for an unchanged caution, so a lasting caution still alarms once the
        /// window ends.
        /// </summary>
        private bool _isCautionAlarmDeferred;
        private List<double> _demoValues;

        private readonly ICautionService _cautionService;

        /// <summary>
        /// Non-null while a parked value waits; cancelling it drops that value.
        /// </summary>
        private CancellationTokenSource _delayRawValueCancellationTokenSource;


        protected SingleValueSensor(int? sensorId, [CanBeNull] RawValueCache cache = null) : base(sensorId)
        {
            _cautionService = Mvx.IoCProvider.Resolve<ICautionService>();

            _cache = cache;
        }


        /// <summary>
        /// Returns null when the payload holds no usable value, and that clears RawValue, Value and
        /// caution.
        /// </summary>
        protected abstract int? ReadRawValue(byte[] bytes);


        #region Cache

        /// <summary>
        /// When no cache was passed in, it is resolved on first use for SensorConfig.DataSensor, so
        /// SensorConfig must be set before values arrive.
        /// </summary>
        private RawValueCache Cache => _cache ?? (_cache = Mvx.IoCProvider.Resolve<ISensorValueService>().GetOrCreateEmptyCache(SensorConfig.DataSensor));

        #endregion


        protected List<double> DemoValues => _demoValues ?? (_demoValues = new DemoSensorValuesImport().ImportSensorValues(SensorType));


        #region Values

        protected virtual string ValueFormatSpecifier { get; } = "N";

        public event System.EventHandler ValueChanged;

        public int? RawValue
        {
            get => _rawValue;
            set => SetRawValue(value);
        }

        public virtual Color Color => Color.LightBlue;
        public virtual Color MinCautionColor => Color.Grey;
        public virtual Color MaxCautionColor => Color.Red;

        public bool IsCaution => _caution.HasValue;

        public CautionOption? Caution
        {
            get => _caution;
            set
            {
                if (_caution == value && !_isCautionAlarmDeferred)
                    return;

                _caution = value;

                if (Caution.HasValue)
                    MakeCaution();
            }
        }

        public double? Value { get; private set; }

        public bool IsOutOfRange => RawValue != null ? !SensorConfig.IsRawValueInRange(RawValue.Value) : true;

        /// <summary>
        /// The default step is so large that, in practice, only out-of-range readings are parked;
        /// subclasses lower it to catch jumps.
        /// </summary>
        protected virtual int FilterMaxValueStep => int.MaxValue;
        protected virtual System.TimeSpan FilterDelayTime => System.TimeSpan.FromSeconds(1);


        public virtual string ValueText => $"{Value?.ToOtherIfNeeded(SensorType).ToString(ValueFormatSpecifier) ?? "-"} {SensorType.UnitText(Helpers.Settings.Unit)}";
        /// <summary>
        /// Cached raw values are converted on each call with the current RawValueToValue, so the
        /// history follows later config or vehicle changes.
        /// </summary>
        public List<DiagramValueEntry> ValuesSince(System.DateTime? date, bool isInitial)
        {
            return Cache.ValuesSince(date).Select(v => new DiagramValueEntry
            {
                Value = RawValueToValue(v.RawValue),
                Time = v.Time
            }).ToList();
        }

        /// <summary>
        /// Reads the box once, bypassing the registered characteristic, the filter, the cache and
        /// the caution logic. Conversion uses the type's default config, so neither this sensor's
        /// config nor a RawValueToValue override applies.
        /// </summary>
        public async Task<double?> ReadValueFromBox(IService selmeliaService)
        {
            var characteristic = await selmeliaService.GetCharacteristicAsync(Definition.Id);
            var bytes = await characteristic.ReadAsync();
            var rawValue = ReadRawValue(bytes);
            if (rawValue != null)
            {
                var sensorConfig = Model.Sensor.SensorConfig.DefaultSensorConfig(SensorType);
                return sensorConfig.ValueFromRawValue(rawValue.Value);
            }

            return null;
        }
        #endregion

        #region Private Methods

        private void SetRawValue(int? value, bool force = false)
        {
            // The reading settled back on the current value, so any parked jump is discarded.
            if (Equals(_rawValue, value))
            {
                CancelDelayRawValue();
                return;
            }

            if (value != null)
            {
                var lastRawValue = _rawValue;
                var newRawValue = value.Value;
                // force comes only from the delayed path, so a parked value skips the filter when
                // it is applied, even if it is still out of range.
                if (!force && ShouldFilterRawValue(lastRawValue, newRawValue))
                {
                    StartDelayRawValue(newRawValue);
                    return;
                }

                CancelDelayRawValue();
                _rawValue = value;
                // Out-of-range values are cached too; only Value becomes null for them.
                Cache.Append(newRawValue);
                
                if (SensorConfig.IsRawValueInRange(newRawValue))
                    Value = RawValueToValue(newRawValue);
                else
                    Value = null;
            }
            else
            {
                CancelDelayRawValue();
                _rawValue = null;
                Value = null;
            }

            // Also runs for a null value, where Value is null and any caution is cleared.
            UpdateIsCaution();

            ValueChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        #region Sensor

        protected override void CharacteristicValueUpdated(byte[] value)
        {
            base.CharacteristicValueUpdated(value);

            RawValue = ReadRawValue(value);
        }

        #endregion

        protected virtual bool ShouldFilterRawValue(int? lastRawValue, int rawValue)
        {
            // Out-of-range readings are always parked first, so a single stray reading is never
            // shown; if nothing cancels it within FilterDelayTime, it is applied with Value null.
            if (!SensorConfig.IsRawValueInRange(rawValue)) 
            	return true;

            if (lastRawValue == null)
                return false;

            var lastValue = RawValueToValue(lastRawValue.Value);
            var newValue = RawValueToValue(rawValue);

            // The comparison is made in converted units, not raw ones, so FilterMaxValueStep is
            // expressed in display units.
            return System.Math.Abs(lastValue - newValue) > FilterMaxValueStep;
        }

        private void StartDelayRawValue(int? rawValue)
        {
            // Only the first parked value of a burst is kept; later filtered values are dropped
            // while it waits.
            if (_delayRawValueCancellationTokenSource != null)
                return;

            var src = new CancellationTokenSource();
            DelayRawValue(rawValue, src.Token);
            _delayRawValueCancellationTokenSource = src;
        }

        private void CancelDelayRawValue()
        {
            _delayRawValueCancellationTokenSource?.Cancel();
            _delayRawValueCancellationTokenSource = null;
        }

        private async Task DelayRawValue(int? rawValue, CancellationToken token = default)
        {
            try
            {
                await Task.Delay(FilterDelayTime, token);
            }
            catch
            {
                return;
            }

            if (token.IsCancellationRequested)
                return;

            SetRawValue(rawValue, true);
        }

        protected virtual double RawValueToValue(int rawValue)
        {
            return SensorConfig.ValueFromRawValue(rawValue);
        }

        #region ISensor

        public override void ResetSensor()
        {
            base.ResetSensor();

            // Runs after the base reset has marked the sensor disconnected; clearing the raw value
            // resets Value and caution and raises ValueChanged if a value was set.
            RawValue = null;
        }

        public override void SensorConfigUpdated()
        {
            base.SensorConfigUpdated();

            UpdateIsCaution();
        }

        protected override void IsConnectedChanged(bool isConnected)
        {
            base.IsConnectedChanged(isConnected);

            Log.Trace($"{GetType().Name}: Is connected changed to {isConnected}");
            // Every flip appends SensorConfig.MinMeasurement, cast to int so any fraction is
            // dropped, and a disconnect runs AppendLastValue first. On connect, this entry lands
            // before the first real value, because the base hook sets IsConnected before RawValue
            // is assigned.
            if (!isConnected)
                Cache.AppendLastValue();
            Cache.Append((int)SensorConfig.MinMeasurement);
        }

        #endregion

        private void UpdateIsCaution()
        {
            // Too low is checked first; a null Value matches neither check, so the caution clears.
            if (Value != null && SensorConfig.HasCautionMin && Value < SensorConfig.CautionMin)
            {
                Caution = CautionOption.TooLow;
                return;
            }

            if (Value != null && SensorConfig.HasCautionMax && Value > SensorConfig.CautionMax)
            {
                Caution = CautionOption.TooHigh;
                return;
            }

            Caution = null;
        }

        protected virtual bool ShouldIgnoreCaution() => false;

        private void MakeCaution()
        {
            // No alarm within the first 5 s after the first value, so startup readings do not
            // trigger one; a caution that lasts past them raises it with the next value.
            _isCautionAlarmDeferred = FirstValueReceivedOn == null || System.DateTime.UtcNow < FirstValueReceivedOn.Value.Add(System.TimeSpan.FromSeconds(5));
            if (_isCautionAlarmDeferred)
                return;

            if (ShouldIgnoreCaution())
                return;

            // Copied so that the queued main-thread call uses the caution as it is at this moment.
            var localCaution = Caution;
            if (localCaution == null)
                return;

            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                _cautionService.MakeAlarm(SensorType, localCaution.Value);
            });
        }
    }

    /// <summary>
    /// Builds a cache entry from a stored row; a row with a second or third raw value throws
    /// NotSupportedException.
    /// </summary>
    public static class SingleValueSensor
    {
        public static IValueEntry CreateValueEntry(SensorValue sensorValue)
        {
            if (sensorValue.RawValue2 == null && sensorValue.RawValue3 == null)
                return new ValueEntry<Values.SingleValue>(new Values.SingleValue(sensorValue.RawValue), sensorValue.Time);

            throw new System.NotSupportedException("Multi value sensors are not supported");
        }
    }
}
