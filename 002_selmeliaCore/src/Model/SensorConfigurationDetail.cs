/*
 * Keeps a fixed table of gauge settings for each sensor category: angles, tick and increment
 * spacing, value and caution step sizes with their minimum ranges, and fraction digits. Get maps a
 * sensor type to its category through EnumSensorTypeOptionsAttribute and indexes this table, and
 * AnalogSensorConfig copies the angles, increments and ticks from the same table. The constructor
 * is private, so the entries of All are the only instances.
 */
using System.Collections.Generic;
using selmelia.Contracts.Attributes;
using selmelia.Contracts.Enums;

namespace selmelia.Core.Model
{
    public class SensorConfigurationDetail
    {
        /// <summary>
        /// IncrementDetail for arched Gauge.
        /// </summary>
        public static readonly Dictionary<CategorySensorTypeOption, SensorConfigurationDetail> All =
            new Dictionary<CategorySensorTypeOption, SensorConfigurationDetail>
            {
                {CategorySensorTypeOption.None, null},
                {
                    CategorySensorTypeOption.Pressure,
                    new SensorConfigurationDetail(
                        135, 270, 1,
                        20.0, 10.0, 40.0,
                        10.0,50.0,
                        10, 50,
                        0
                    )
                },
                {
                    CategorySensorTypeOption.Rotation,
                    new SensorConfigurationDetail(
                        135, 270, 4,
                        2000, 1000, 1000,
                        500,2000,
                        500, 2000,
                        0
                    )
                },
                {
                    CategorySensorTypeOption.Level,
                    new SensorConfigurationDetail(
                        190, 160, 1,
                        40.0, 10.0, 40.0,
                        5,30,
                        5, 30,
                        0
                    )
                },
                {
                    CategorySensorTypeOption.Voltage,
                    new SensorConfigurationDetail(
                        190, 160, 1,
                        40, 10, 40,
                        5,30,
                        5, 30,
                        0
                    )
                },
                {
                    CategorySensorTypeOption.Oilpressure,
                    new SensorConfigurationDetail(
                        190, 160, 1,
                        1.0, 0.5, null,
                        0.1, null,
                        0.05, null,
                        1
                    )
                },
                {
                    CategorySensorTypeOption.Temperature,
                    new SensorConfigurationDetail(
                        190, 160, 1,
                        200.0, 100.0, null,
                        10.0, null,
                        10.0, null,
                        0
                    )
                },
                {
                    CategorySensorTypeOption.OilPressureBar,
                    new SensorConfigurationDetail(
                        190, 160, 1,
                        2.0, 1.0, null,
                        0.1, null,
                        0.1, null,
                        1
                    )
                },
                {
                    CategorySensorTypeOption.Adblue,
                    new SensorConfigurationDetail(
                        190, 160, 1,
                        0.2, 0.2, null,
                        0.05, 0.3,
                        0.05, 0.2,
                        2
                    )
                }
            };

        /// <summary>
        /// Returns null for the None category, which the table maps to null. A category with no
        /// entry throws KeyNotFoundException from the dictionary indexer, whereas
        /// AnalogSensorConfig checks ContainsKey before indexing.
        /// </summary>
        public static SensorConfigurationDetail Get(SensorTypeOption sensorType)
        {
            var category = EnumSensorTypeOptionsAttribute.Get(sensorType);
            return All[category];
        }

        /// <summary>
        /// Arguments are positional, in the order the table rows list them; for Pressure that gives
        /// StartAngle 135, RangeAngle 270, SmallTicksBetween 1, IncrementHighRange 20,
        /// IncrementLowRange 10, IncrementSimpleRange 40, ValuesStepValue 10, ValuesMinRange 50,
        /// CautionStepValue 10, CautionMinRange 50 and FractionDigits 0.
        /// </summary>
        private SensorConfigurationDetail(
            int startAngle, 
            int rangeAngle, 
            int smallTicksBetween, 
            double incrementHighRange, 
            double incrementLowRange, 
            double? incrementSimpleRange, 
            double valuesStepValue, 
            double? valuesMinRange, 
            double cautionStepValue, 
            double? cautionMinRange, 
            int fractionDigits)
        {
            StartAngle = startAngle;
            RangeAngle = rangeAngle;
            SmallTicksBetween = smallTicksBetween;
            IncrementHighRange = incrementHighRange;
            IncrementLowRange = incrementLowRange;
            // Stays null where the table gives null, as for Oilpressure, Temperature,
            // OilPressureBar and Adblue, and AnalogSensorConfig keeps it nullable.
            IncrementSimpleRange = incrementSimpleRange;
            ValuesStepValue = valuesStepValue;
            // A missing minimum value range becomes ten value steps; for Oilpressure and
            // OilPressureBar that is 0.1 × 10 = 1.0.
            ValuesMinRange = valuesMinRange ?? (valuesStepValue * 10);
            CautionStepValue = cautionStepValue;
            // When the minimum caution range is left out, it defaults to ten caution steps. For
            // Temperature this is 10 × 10 = 100.
            CautionMinRange = cautionMinRange ?? (cautionStepValue * 10);
            FractionDigits = fractionDigits;
        }

        /// <summary>
        /// Pressure and Rotation use 135 here with 270 in RangeAngle, and every other category uses
        /// 190 with 160.
        /// </summary>
        public int StartAngle { get; }

        public int RangeAngle { get; }

        /// <summary>
        /// Rotation is the only category with 4 here; all other entries use 1.
        /// </summary>
        public int SmallTicksBetween { get; }

        public double IncrementHighRange { get; }

        public double IncrementLowRange { get; }

        public double? IncrementSimpleRange { get; }

        public double ValuesStepValue { get; }

        /// <summary>
        /// Unlike IncrementSimpleRange, this is never null after construction because of the
        /// default applied in the constructor.
        /// </summary>
        public double ValuesMinRange { get; }

        public double CautionStepValue { get; }

        /// <summary>
        /// Also never null; rows that give it explicitly, such as Level with 30, keep that value
        /// rather than ten caution steps, which would be 50.
        /// </summary>
        public double CautionMinRange { get; }

        /// <summary>
        /// FractionDigits is passed through unchanged from the table, with values 0, 1 or 2.
        /// </summary>
        public int FractionDigits { get; }
    }
}
