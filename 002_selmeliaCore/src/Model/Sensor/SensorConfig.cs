using System;
using System.Linq;
using selmelia.Data.Entities;
using selmelia.Contracts.Enums;
using Entities = selmelia.Data.Entities;

namespace selmelia.Core.Model.Sensor
{
    /// <summary>
    /// Sensor for Display Groups and Specific Focus.
    /// </summary>
    public class SensorConfig
    {
        /// <summary>
        /// Gets or sets the data sensor.
        /// </summary>
        public Entities.Sensor DataSensor { get; private set; }

        /// <summary>
        /// Gets or sets the type of the Sensor.
        /// </summary>
        public SensorTypeOption SensorType { get; }

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        public double MaxValue { get; private set; }

        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        public double MinValue { get; private set; }

        /// <summary>
        /// Gets or sets the yellow range.
        /// </summary>
        public double YellowRange { get; private set; }

        /// <summary>
        /// Gets a value you can use to check
        /// if CautionMin was specified or just equals the MinValue
        /// </summary>
        /// <value>true if the caution min was specified</value>
        public bool HasCautionMin => MinValue < CautionMin;

        /// <summary>
        /// Gets a value you can use to check
        /// if CautionMax was specified or just equals the MaxValue
        /// </summary>
        /// <value>true if the caution max was specified</value>
        public bool HasCautionMax => MaxValue > CautionMax;

        /// <summary>
        /// Gets or sets the caution max.
        /// </summary>
        public double CautionMax { get; private set; }

        /// <summary>
        /// Gets or sets the caution min.
        /// </summary>
        public double CautionMin { get; private set; }

        /// <summary>
        /// Gets or sets the max digital.
        /// </summary>
        public double MaxDigital { get; }

        /// <summary>
        /// Gets or sets the min digital.        
        /// </summary>
        public double MinDigital { get; }

        /// <summary>
        /// Gets or sets the max measurement.           
        /// </summary>
        public double MaxMeasurement { get; }

        /// <summary>
        /// Gets or sets the min measurement.                 
        /// </summary>
        public double MinMeasurement { get; }

        /// <summary>
        /// Gets or sets the name of the Sensor named by user.        
        /// </summary>
        public string SensorNamedByUser { get; set; }

        /// <summary>
        /// A multiplier applied after the linear raw-to-measurement mapping.
        /// </summary>
        public double UnitConverterValue { get; }

        /// <summary>
        /// Updates all values which may be different configured per user
        /// </summary>
        /// <param name="dataSensor">with new values</param>
        public void UpdateWithSensor(selmelia.Data.Entities.Sensor dataSensor)
        {
            // Only the values the user can change are replaced. Digital and measurement ranges
            // stay as the config defines them.
            DataSensor = dataSensor;
            MinValue = dataSensor.MinValue;
            MaxValue = dataSensor.MaxValue;
            YellowRange = dataSensor.YellowRange;
            CautionMin = dataSensor.CautionMin;
            CautionMax = dataSensor.CautionMax;
            SensorNamedByUser = dataSensor.SensorNamedByUser;
        }

        /// <summary>
        /// Initialise model for sensor
        /// </summary>
        /// <param name="dataSensorConfig">Data sensor configuration.</param>
        /// <param name="dataSensor">Data sensor.</param>
        public SensorConfig(Entities.SensorConfig dataSensorConfig, Entities.Sensor dataSensor = null) 
        {
            // When no stored sensor is given, one is built from the config defaults, so a missing
            // caution limit equals the range edge and HasCautionMin or HasCautionMax is false.
            dataSensor = dataSensor ?? CreateSensorFromSensorConfig(dataSensorConfig);

            SensorType = dataSensorConfig.SensorType;
            UpdateWithSensor(dataSensor);
          
            MaxDigital = dataSensorConfig.MaxDigital;
            MinDigital = dataSensorConfig.MinDigital;
            MaxMeasurement = dataSensorConfig.MaxMeasurement;
            MinMeasurement  = dataSensorConfig.MinMeasurement;
            UnitConverterValue = dataSensorConfig.UnitConverterValue;
        }

        /// <summary>
        /// Creates the default configuration for the given sensor type.
        /// </summary>
        /// <param name="sensorType">Sensor type.</param>
        public static SensorConfig DefaultSensorConfig(SensorTypeOption sensorType)
        {
            var dataSensorConfig = Entities.SensorConfig.InitialSensorConfigs
                    .FirstOrDefault(c => c.SensorType == sensorType);
            if (dataSensorConfig == null)
            {
                throw new ArgumentException("Sensor Config not found");
            }

            return new SensorConfig(dataSensorConfig);
        }

        /// <summary>
        /// Both ends of the range are inclusive.
        /// </summary>
        public bool IsRawValueInRange(int rawValue)
        {
            return rawValue >= MinDigital && rawValue <= MaxDigital;
        }

        public double ValueFromRawValue(int rawValue)
        {
            // A linear map from the digital range to the measurement range, then scaled. For
            // example, with digital 0 to 1000, measurement 0 to 10 and a converter of 1, a raw
            // value of 250 gives 2.5. If MaxDigital equals MinDigital, the result is infinity or
            // NaN.
            return ((MaxMeasurement - MinMeasurement) / (MaxDigital - MinDigital) * (rawValue - MinDigital) + MinMeasurement) 
                    * UnitConverterValue;
        }

        public static Entities.Sensor CreateSensorFromSensorConfig(Entities.SensorConfig sensorConfig)
        {
            return new selmelia.Data.Entities.Sensor
            {
                SensorType = sensorConfig.SensorType,
                MinValue = sensorConfig.MinValue,
                MaxValue = sensorConfig.MaxValue,
                YellowRange = sensorConfig.YellowRange,
                CautionMax = sensorConfig.CautionMax ?? sensorConfig.MaxValue,
                CautionMin = sensorConfig.CautionMin ?? sensorConfig.MinValue
            };
        }
    }
}
