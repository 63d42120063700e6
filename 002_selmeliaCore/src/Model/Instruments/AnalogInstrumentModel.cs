/*
 * View model for a round analog gauge showing one sensor. The constructor derives style names from
 * the gauge style. Calculate then lays out the big and small ticks, the needle and the caution
 * angles from the sensor's analog configuration, and the constructor finally reads the current
 * value. Values map linearly onto angles from StartAngle to StartAngle plus RangeAngle, clamped to
 * the configured min and max. Each later raw-value change moves the needle through the
 * SensorRawValueChanged override. A command opens the settings page for the matching sensor of the
 * current vehicle.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.Model.Sensor;
using selmelia.Core.ViewModels.ThresholdViewModels;
using selmelia.Contracts.Enums;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using EntityFrameworkCore.DbContextScope;
using selmelia.Data.Entities;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Extensions;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace selmelia.Core.Model.Instruments
{
    public sealed class AnalogInstrumentModel : CautionViewModel
    {
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public IMvxCommand ShowSensorDetailsCommand => _showSensorDetailsCommand ?? (_showSensorDetailsCommand = new MvxAsyncCommand(ShowSensorDetails));
        private NeedleModel _needle;
        private Color _titleInstrumentColor;
        private string _foregroundStyle;
        private string _iconInstrumentStyle;
        private readonly string _needleViewStyle;
        private readonly string _coverViewStyle;
        private string _instrumentBackGroundViewStyle;
        private string _smallTickStyle;
        private string _bigTicksStyle;
        private int _ovalX;
        private int _ovalY;
        private float _angleCautionMinEnd;
        private float _angleCautionMaxStart;
        private int _startAngle;
        private int _rangeAngle;
        private double _unitValue;
        private IMvxCommand _showSensorDetailsCommand;
        private bool _isSimple;
        /// <summary>
        /// Order matters here. IsSimple and both angles must be set before Calculate, because the
        /// tick increment and every angle depend on them. Calculate must create Needle before
        /// SensorRawValueChanged writes its angle.
        /// </summary>
        public AnalogInstrumentModel(GaugeStyleOption style, bool isSimple, IAnalogInstrumentSensor sensor) : base(sensor)
        {
            IsSimple = isSimple;
            StartAngle = sensor.AnalogSensorConfig.StartAngle;
            RangeAngle = sensor.AnalogSensorConfig.RangeAngle;
            _instrumentBackGroundViewStyle = $"{style.ToString()}_background";
            _foregroundStyle = $"{style.ToString()}_foreground";
            _iconInstrumentStyle = $"icon_{sensor.SensorType}";
            _needleViewStyle = $"needle";
            _coverViewStyle = $"{style.ToString()}_needleCover";

            _smallTickStyle = $"{style.ToString()}_Tick_small";
            _bigTicksStyle = $"{style.ToString()}_Tick_big";
            TitleInstrumentColor = Color.Grey;
            Ticks = new List<TickViewModel>();
            Calculate(sensor.AnalogSensorConfig);
            SensorRawValueChanged();
        }
        public override Task Initialize()
        {
            RaisePropertyChanged(() => IsSimple);
            return base.Initialize();
        }
        public bool IsSimple
        {
            get => _isSimple;
            set => SetProperty(ref _isSimple, value);
        }
        public NeedleModel Needle
        {
            get => _needle;
            set
            {
                _needle = value;
                RaisePropertyChanged(() => Needle);
            }
        }
        public List<TickViewModel> Ticks { get; }
        public SensorTypeOption SensorType => Sensor.SensorType;
        public float AngleCautionMaxStart
        {
            get => _angleCautionMaxStart;
            set => SetProperty(ref _angleCautionMaxStart, value);
        }
        public float AngleCautionMinEnd
        {
            get => _angleCautionMinEnd;
            set => SetProperty(ref _angleCautionMinEnd, value);
        }
        public int OvalX
        {
            get => _ovalX;
            set
            {
                _ovalX = value;
                RaisePropertyChanged(() => OvalX);
            }
        }
        public int OvalY
        {
            get => _ovalY;
            set
            {
                _ovalY = value;
                RaisePropertyChanged(() => OvalY);
            }
        }
        /// <summary>
        /// Changing either this or RangeAngle also raises EndAngle, which is derived from both.
        /// </summary>
        public int StartAngle
        {
            get => _startAngle;
            set
            {
                if (SetProperty(ref _startAngle, value))
                    RaisePropertyChanged(() => EndAngle);
            }
        }
        public int RangeAngle
        {
            get => _rangeAngle;
            set
            {
                if (SetProperty(ref _rangeAngle, value))
                    RaisePropertyChanged(() => EndAngle);
            }
        }
        public int EndAngle => StartAngle + RangeAngle;
        public Color TitleInstrumentColor
        {
            get => _titleInstrumentColor;
            set
            {
                _titleInstrumentColor = value;
                RaisePropertyChanged(() => TitleInstrumentColor);
            }
        }
        public string BigTicksStyle
        {
            get => _bigTicksStyle;
            set
            {
                // A null value is ignored and the previous style stays.
                if (value == null)
                    return;
                _bigTicksStyle = value;
                RaisePropertyChanged(() => BigTicksStyle);
            }
        }
        public string InstrumentBackGroundViewStyle
        {
            get => _instrumentBackGroundViewStyle;
            set => SetProperty(ref _instrumentBackGroundViewStyle, value);
        }
        public string SmallTickStyle
        {
            get => _smallTickStyle;
            set => SetProperty(ref _smallTickStyle, value);
        }
        public string ForegroundStyle
        {
            get => _foregroundStyle;
            set
            {
                _foregroundStyle = value;
                RaisePropertyChanged(() => ForegroundStyle);
            }
        }
        public string IconInstrumentStyle
        {
            get => _iconInstrumentStyle;
            set
            {
                _iconInstrumentStyle = value;
                RaisePropertyChanged(() => IconInstrumentStyle);
            }
        }
        public string SensorUnit => Sensor.SensorType.UnitText(Settings.Unit);

        public double UnitValue
        {
            get => _unitValue;
            set => SetProperty(ref _unitValue, value);
        }

        protected override void SensorRawValueChanged()
        {
            base.SensorRawValueChanged();

            // With no current reading, the gauge shows the configured minimum, so the needle rests
            // at the start angle.
            UnitValue = Sensor.Value ?? Sensor.AnalogSensorConfig.MinValue;

            UpdateNeedleAngle();
        }
        private void UpdateNeedleAngle()
        {
            Needle.Angle = AngleForValue(UnitValue);
        }
        /// <summary>
        /// Chooses the spacing of the big ticks. Simple gauges use IncrementSimpleRange, or
        /// IncrementHighRange if that is null. Otherwise the number of low-range steps decides:
        /// below 12 for RPM types, or below 8 for other types, keeps the low increment; anything
        /// else takes the high one. For example, a 0..10000 RPM gauge with low increment 1000 has
        /// 10 steps, so 1000 is used.
        /// </summary>
        private double CalculateIncrement(AnalogSensorConfig sensorConfig)
        {
            var numberOfBigTicks = (sensorConfig.MaxValue - sensorConfig.MinValue) / sensorConfig.IncrementLowRange;
            if (IsSimple)
            {
                return sensorConfig.IncrementSimpleRange ?? sensorConfig.IncrementHighRange;
            }
            else if (SensorType == SensorTypeOption.RPMAnalog ||
                SensorType == SensorTypeOption.RPMDigital)
            {
                return numberOfBigTicks < 12 ? sensorConfig.IncrementLowRange : sensorConfig.IncrementHighRange;
            }
            else
            {
                return numberOfBigTicks < 8 ? sensorConfig.IncrementLowRange : sensorConfig.IncrementHighRange;
            }
        }
        /// <summary>
        /// Finds the first editable sensor of the current vehicle with this gauge's type and
        /// navigates to its settings. It returns without navigating if no vehicle is selected or no
        /// such sensor exists. The read-only scope stays open across the repository await and the
        /// navigation.
        /// </summary>
        private async Task ShowSensorDetails()
        {
            var factory = Mvx.IoCProvider.Resolve<IDbContextScopeFactory>();
            var vehicleRepository = Mvx.IoCProvider.Resolve<IVehicleDataRepository>();

            using (factory.CreateReadOnly())
            {
                if (!Settings.CurrentVehicleId.HasValue)
                    return;

                var vehicle = await vehicleRepository.GetVehicleAsync(Settings.CurrentVehicleId.Value);
                var sensor = vehicle.Sensors.FirstOrDefault(s => s.SensorType.IsEditable() && s.SensorType == SensorType);

                if (sensor == null)
                    return;

                var parameters = new SensorSettingsDetailViewModel.NavigationParameters()
                {
                    Id = sensor.Id
                };
                await App.NavigationService.Navigate<SensorSettingsDetailViewModel, SensorSettingsDetailViewModel.NavigationParameters>(parameters);
            }
        }

        /// <summary>
        /// Out-of-range values are clamped by recursing once with the limit, then mapped linearly.
        /// For example, min 0, max 8000, start 135, range 270 and value 2000 give 270 / 8000 * 2000
        /// + 135 = 202.5 degrees.
        /// </summary>
        private float AngleForValue(double value)
        {
            var minLimit = Sensor.AnalogSensorConfig.MinValue;
            var maxLimit = Sensor.AnalogSensorConfig.MaxValue;
            if (value < minLimit) return AngleForValue(minLimit);
            if (value > maxLimit) return AngleForValue(maxLimit);
            var maxValueRange = maxLimit - minLimit;
            var actualValueRange = value - minLimit;
            // linear relation
            return (float)(RangeAngle / maxValueRange * actualValueRange + StartAngle);
        }

        /// <summary>
        /// Big ticks run from the min in steps of the increment, leaving out the max. Small ticks
        /// follow over the same span. A final big tick is pinned to the configured end angle with
        /// the exact max value. That last tick's label is shown only when the max is within 0.01 of
        /// a multiple of the increment.
        /// </summary>
        private void Calculate(AnalogSensorConfig sensorConfig)
        {
            double increment = CalculateIncrement(sensorConfig);

            // Rounding keeps the step count whole. A range of 95 with increment 10 gives 9.5,
            // which rounds away from zero to 10.
            int numberOfBigTicks = (int)Math.Round((sensorConfig.MaxValue - sensorConfig.MinValue) / increment, MidpointRounding.AwayFromZero);
            // Each big interval holds SmallTicksBetween small ticks plus one more at the next big
            // position. For example, 10 big intervals with 4 between give 50 small ticks.
            int numberOfSmallTicks = numberOfBigTicks * (sensorConfig.SmallTicksBetween + 1);

            // big ticks
            for (int i = 0; i < numberOfBigTicks; i++)
            {
                double num = sensorConfig.MinValue + increment * i;
                float angle = AngleForValue(num);

                Ticks.Add(new BigTickViewModel(angle, num, true, sensorConfig.SensorType));
            }
            // small ticks
            for (int i = 1; i <= numberOfSmallTicks; i++)
            {
                // The step equals the increment divided by SmallTicksBetween plus one, so every
                // (SmallTicksBetween + 1)th small tick lands on a big tick position. The last one
                // sits at min plus the big count times the increment. That can pass the max and is
                // then clamped by AngleForValue.
                double num = sensorConfig.MinValue + increment * i * numberOfBigTicks / numberOfSmallTicks;
                float angle = AngleForValue(num);
                Ticks.Add(new SmallTickViewModel(angle));
            }

            // last big tick with exact max value
            Ticks.Add(new BigTickViewModel(sensorConfig.StartAngle + sensorConfig.RangeAngle, sensorConfig.MaxValue,
               Math.Abs(sensorConfig.MaxValue % increment) < 0.01, sensorConfig.SensorType));


            // The needle starts at the configured start angle. The constructor's
            // SensorRawValueChanged call then moves it to the current value.
            Needle = new NeedleModel(sensorConfig.StartAngle, _needleViewStyle, _coverViewStyle);
            // Caution thresholds are clamped like any value, so a threshold outside the limits
            // lands on the gauge edge.
            AngleCautionMinEnd = AngleForValue(sensorConfig.CautionMin);
            AngleCautionMaxStart = AngleForValue(sensorConfig.CautionMax);
        }

    }
}
