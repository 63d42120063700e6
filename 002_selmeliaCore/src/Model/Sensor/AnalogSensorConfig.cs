using System;
using selmelia.Contracts.Attributes;
using selmelia.Contracts.Enums;
using selmelia.Data.Entities;

namespace selmelia.Core.Model.Sensor
{
    /// <summary>
    /// Analog sensor configuration.
    /// </summary>
    public class AnalogSensorConfig : SensorConfig
    {
        /// <summary>
        /// Sensor Startangle.
        /// </summary>
        public int StartAngle { get; }

        /// <summary>
        /// Sensor RangeAngle.
        /// </summary>
        public int RangeAngle { get; }

        /// <summary>
        /// Gets or sets the increment value of the high range.
        /// </summary>
        /// <value>The increment value of the high range.</value>
        public double IncrementHighRange { get; }

        /// <summary>
        /// Gets or sets the increment value of the low range.
        /// </summary>
        /// <value>The increment value of the low range.</value>
        public double IncrementLowRange { get; }

        /// <summary>
        /// Gets or sets the increment value of the simple range.
        /// </summary>
        /// <value>The increment value of the simple range.</value>
        public double? IncrementSimpleRange { get; }

        /// <summary>
        /// Gets or sets the small ticks between.
        /// </summary>
        /// <value>The small ticks between.</value>
        public int SmallTicksBetween { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref=" T:selmelia.Core.Model.Sensor.AnalogSensorConfig"/> class.
        /// </summary>
        /// <param name="dataSensorConfig">Data sensor config.</param>
        /// <param name="dataSensor">Data sensor.</param> 
        public AnalogSensorConfig(selmelia.Data.Entities.SensorConfig dataSensorConfig, selmelia.Data.Entities.Sensor dataSensor = null) : base(dataSensorConfig, dataSensor) 
        {
            // The layout values depend only on the sensor category, not on the user's settings.
            var categoryOption = EnumSensorTypeOptionsAttribute.Get(dataSensorConfig.SensorType);
            if (!SensorConfigurationDetail.All.ContainsKey(categoryOption))
            {
                // A category that is in the map with a null entry, such as None, passes this check
                // and then throws NullReferenceException below.
                throw new ArgumentException($"No id mapping details defined for category {categoryOption}");
            }
            var sensorConfigurationDetail = SensorConfigurationDetail.All[categoryOption];

            StartAngle = sensorConfigurationDetail.StartAngle;
            RangeAngle = sensorConfigurationDetail.RangeAngle;

            IncrementHighRange = sensorConfigurationDetail.IncrementHighRange;
            IncrementLowRange = sensorConfigurationDetail.IncrementLowRange;
            IncrementSimpleRange = sensorConfigurationDetail.IncrementSimpleRange;

            SmallTicksBetween = sensorConfigurationDetail.SmallTicksBetween;
        }
    }
}
