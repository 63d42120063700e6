/*
 * Turns an IBarSensor into bindable values for a bar: the current reading and the caution marks
 * are scaled into 0..1 across the configured MinValue..MaxValue, and a bar color is picked from
 * the caution colors. The constructor computes the caution marks once and weakly subscribes to the
 * sensor's ValueChanged event. Each event is posted to the main thread, where Value and ValueText
 * are re-raised and BarColor is raised when CheckBarColor returns true.
 */
using System;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.Model.Sensor;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Xamarin.Essentials;

namespace selmelia.Core.Model
{

    /// <summary>
    /// Diagram bar Model.
    /// </summary>
    public class DiagramBarModel : MvxNotifyPropertyChanged
    {
        public DiagramBarModel(IBarSensor sensor) 
        {
            _sensor = sensor;

            SensorType = sensor.SensorType;

            var config = sensor.SensorConfig;
            
            // Caution marks are computed once here, whereas Value reads the sensor config again on
            // every get.
            MinCautionValue = config.HasCautionMin 
                ? (double?) RelativeValue(config, config.CautionMin)
                : null;
            MaxCautionValue = config.HasCautionMax 
                ? (double?) RelativeValue(config, config.CautionMax) 
                : null;

            _sensorRawValueChangedSubscription = sensor
                    .WeakSubscribe(nameof(sensor.ValueChanged), HandleSensorRawValueChanged);
        }

        /// <summary>
        /// Sensort type.
        /// </summary>
        public SensorTypeOption SensorType { get; }

        /// <summary>
        /// Gets the icon URL.
        /// </summary>
        public string SensorIconUrl => $"res:icon_{SensorType.ToString("f").ToLower()}";

        /// <summary>
        /// Gets the caution value.
        /// </summary>
        public double? MinCautionValue { get; }

        /// <summary>
        /// Gets the caution value.
        /// </summary>
        public double? MaxCautionValue { get; }

        /// <summary>
        /// Sensor current value.
        /// </summary>
        public double Value => RelativeValue(_sensor.SensorConfig, _sensor.Value ?? _sensor.SensorConfig.MinValue);

        /// <summary>
        /// Passed through from the sensor unchanged.
        /// </summary>
        public string ValueText => _sensor.ValueText;

        /// <summary>
        /// Gets the configuration.
        /// </summary>       
        private SensorConfig Config => _sensor.SensorConfig;

        /// <summary>
        /// Get Bar color.
        /// </summary>
        public Color BarColor
        {
            get
            {
                var value = _sensor.Value;
                // A value below CautionMin wins over one above CautionMax. A null reading compares
                // false in both checks and falls through to the sensor color, or to Grey when that
                // is null.
                if (Config.HasCautionMin && _sensor.MinCautionColor != null && value < Config.CautionMin)
                {
                    return _sensor.MinCautionColor;
                }

                if (Config.HasCautionMax && _sensor.MaxCautionColor != null && value > Config.CautionMax)
                {
                    return _sensor.MaxCautionColor;
                }

                return _sensor.Color ?? Color.Grey;
            }
        }

        /// <summary>
        /// Repeats BarColor's selection and compares the result with BarColor using the !=
        /// operator, which Color does not overload, so references are compared rather than Equals.
        /// </summary>
        bool CheckBarColor()
        {
            Color color = null;
            var value = _sensor.Value;
            if (Config.HasCautionMin && _sensor.MinCautionColor != null && value < Config.CautionMin)
            {
                color = _sensor.MinCautionColor;
            }
            else if (Config.HasCautionMax && _sensor.MaxCautionColor != null && value > Config.CautionMax)
            {
                color = _sensor.MaxCautionColor;
            }

            color = color ?? _sensor.Color ?? Color.Grey;

            return (BarColor != color);
        }

        /// <summary>
        /// Creates a relative value for current calculation.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="sensorConfig">Sensor configuration with minimum and maximum value.</param>
        /// <param name="value">Value.</param>
        double RelativeValue(SensorConfig sensorConfig, double value)
        {
            var minValue = sensorConfig.MinValue;
            var valueRange = sensorConfig.MaxValue - minValue;
            var relativeValue = (value - minValue);

            // Example: MinValue 0, MaxValue 200 and value 50 give (1/200) × 50 = 0.25; value 250
            // gives 1.25, clamped to 1, and value -10 clamps to 0.
            return Math.Min(1, Math.Max(0, (1 / valueRange) * relativeValue));
        }

        void SensorRawValueChanged()
        {
            RaisePropertyChanged(() => Value);
            RaisePropertyChanged(() => ValueText);
            if (CheckBarColor())
            {
                RaisePropertyChanged(() => BarColor);
            }
        }

        /// <summary>
        /// The event is forwarded to the main thread, so the property-changed notifications raised
        /// in SensorRawValueChanged run there.
        /// </summary>
        void HandleSensorRawValueChanged(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(SensorRawValueChanged);
        }

        private readonly IBarSensor _sensor;
        /// <summary>
        /// Holds the token from WeakSubscribe for the model's lifetime.
        /// </summary>
        private IDisposable _sensorRawValueChangedSubscription;
    }
}
