/*
 * Entity holding one sensor type's ranges: an id range, a digital range, a measurement range, a
 * value range, optional caution bounds, a YellowRange and a unit multiplier. InitialSensorConfigs
 * is a fixed table of starting rows built through the private constructor, and UpdateValues copies
 * one configuration's settings onto another row. Every seed row gets YellowRange 0, Id 0 and
 * default timestamps, since the constructor sets none of the base fields.
 */
using selmelia.Contracts.Enums;
using selmelia.Data.Entities.Bases;
using Microsoft.EntityFrameworkCore;

namespace selmelia.Data.Entities
{
    public class SensorConfig : BaseEntity
    {
        public SensorTypeOption SensorType { get; set; }
        public int SensorIdMin { get; set; }
        public int SensorIdMax { get; set; }
        public double MinDigital { get; set; }
        public double MaxDigital { get; set; }
        public double MinMeasurement { get; set; }
        public double MaxMeasurement { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double YellowRange { get; set; }
        public double? CautionMin { get; set; }
        public double? CautionMax { get; set; }
        public double UnitConverterValue { get; set; }

        /// <summary>
        /// Without an access modifier this constructor is private, so outside code builds instances
        /// only through the parameterless one. YellowRange is not a parameter and is always set to
        /// 0 here.
        /// </summary>
        SensorConfig(SensorTypeOption sensorType, int sensorIdMin, int sensorIdMax, double minDigital, double maxDigital, double minMeasurement, double maxMeasurement, double minValue, double maxValue, double? cautionMin, double? cautionMax, double unitConverterValue)
        {
            this.SensorType = sensorType;
            this.SensorIdMin = sensorIdMin;
            this.SensorIdMax = sensorIdMax;
            this.MinDigital = minDigital;
            this.MaxDigital = maxDigital;
            this.MinMeasurement = minMeasurement;
            this.MaxMeasurement = maxMeasurement;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
            this.YellowRange = 0;
            this.CautionMin = cautionMin;
            this.CautionMax = cautionMax;
            this.UnitConverterValue = unitConverterValue;
        }

        /// <summary>
        /// Leaves every range and the multiplier at 0 and both caution bounds null until the
        /// properties are set.
        /// </summary>
        public SensorConfig()
        {
        }

        /// <summary>
        /// The array reference is readonly but its SensorConfig objects are not, so changing one
        /// element changes it for every reader of this table. Several types share one id range, for
        /// example four rows use 589825 to 655359, and many rows use 0 to 0, so an id range alone
        /// does not pick out one row. In the Pressure100PSI row the value range 0 to 10 equals the
        /// measurement range 0 to 10000 times UnitConverterValue 0.001.
        /// </summary>
        public static readonly SensorConfig[] InitialSensorConfigs = new SensorConfig[]
        {
            new SensorConfig(SensorTypeOption.MurphyPressure, 262145, 327679, 0, 25000, 0, 15000,  0, 15000, 0, 5000, 1),
            new SensorConfig(SensorTypeOption.TempFromThermistor, 589825, 655359, -235, 1750, -23.5, 175,  -20, 180, 0, 100, 1),
            new SensorConfig(SensorTypeOption.Pressure100PSI, 589825, 655359, 0, 10000, 0, 10000,  0, 10, 0, 4, 0.001),
            new SensorConfig(SensorTypeOption.CrankSensorTempFromThermistor, 589825, 655359, -235, 1750, -23.5, 175,  -20, 180, 0, 100, 1),
            new SensorConfig(SensorTypeOption.CrankSensorPressure, 589825, 655359, 0, 10000, 0, 10000,  0, 10, 0, 4, 0.001),
            new SensorConfig(SensorTypeOption.CrankValue, 851968, 917503, -235, 1750, -23.5, 175,  -20, 180, 0, 100, 1),
            new SensorConfig(SensorTypeOption.CrankValueFloat, 851968, 917503, -235, 1750, -23.5, 175, -20, 180, 0, 100, 1),
            new SensorConfig(SensorTypeOption.ThrottlePosition, 1179649, 1245183, 0, 255.0, 0, 255.0,  0, 250, 0, 120, 1),
            new SensorConfig(SensorTypeOption.LambdaFactor, 1179649, 1245183, -8388607, 8388607.0, -180.0, 180.0, -180, 180, -200, 200, 1),
            new SensorConfig(SensorTypeOption.CrankLambdaFactor, 1179649, 1245183, -8388607, 8388607.0, -180.0, 180.0, -180, 180, -200, 200, 1),
            new SensorConfig(SensorTypeOption.CrankLambdaExhaust, 1179649, 1245183, -8388607, 8388607.0, -90.0, 90.0, -90, 90, -100, 100, 1),
            new SensorConfig(SensorTypeOption.CrankExhaustTemperature, 1310721, 1376255, -235.0, 2000.0, -23.5, 200.0, -20, 200, 0, 100, 1),
            new SensorConfig(SensorTypeOption.ExhaustTemperature, 1310721, 1376255, -235.0, 2000.0, -23.5, 200.0, -20, 200, 0, 100, 1), // same as crank
            new SensorConfig(SensorTypeOption.LambdaSample, 1572864, 1638399, 0, 2500.0, 0, 2, 0, 2, 0.8, 1.2, 1),
            new SensorConfig(SensorTypeOption.CrankLambdaSample, 1572864, 1638399, 0, 2500.0, 0, 2, 0, 2, 0.8, 1.2, 1),
            new SensorConfig(SensorTypeOption.Exhaust, 1835008, 1900543, -200, 3000, -20, 300, -20, 360, 0, 240, 1),
            new SensorConfig(SensorTypeOption.CrankExhaustMagnitude, 1835008, 1900543, -200, 3000, -20, 300, -20, 360, 0, 240, 1),

            new SensorConfig(SensorTypeOption.VarOutput0_6V, 0, 0, 0, 600, 0, 6, 0, 6, 3.4, 6, 1),
            new SensorConfig(SensorTypeOption.VarOutput0_20V, 0, 0, 0, 2000, 0, 20, 0, 20, 10, 15, 1),
            new SensorConfig(SensorTypeOption.Pressure0_10kPa, 0, 0, 0, 10000, 0, 10000.0, 0, 10, 1, 4, 0.001),
            new SensorConfig(SensorTypeOption.FuelLevel, 0, 0, -100000, 100000, -100000, 100000, -600, 600, -500, 500, 1),
            new SensorConfig(SensorTypeOption.InclinationX, 0, 0, -100000, 100000, -100000, 100000, -40, 60, 0, 50, 1),
            new SensorConfig(SensorTypeOption.Current, 0, 0, 3000, 11000, 300, 1100, 0, 2000, 0, 2000, 1),
            new SensorConfig(SensorTypeOption.TemperatureContinuous, 0, 0, -4000, 8500, -40, 85, -40, 85, -40, 85, 1),
            new SensorConfig(SensorTypeOption.VarOutput0_100, 0, 0, 0, 10000, 0, 100.0, 0, 100, 0, 100, 1),
            new SensorConfig(SensorTypeOption.Var32KResistivity, 0, 0, -32767, 32767, -500, 500, -500, 500, -500, 500, 1),
            new SensorConfig(SensorTypeOption.Vehicle12VPower, 0, 0, -4, 4, -4, 4, -4, 4, -4, 4, 95),
            new SensorConfig(SensorTypeOption.UnprocessedInput1_000, 0, 0, -1300, 1300, -1300, 1300, -1300, 1300, -1300, 1300, 1),
        };

        /// <summary>
        /// Copies every sensor setting, YellowRange included, but leaves Id, CreatedAt and
        /// UpdatedAt of this row unchanged. A null argument throws a NullReferenceException on the
        /// first property read.
        /// </summary>
        public void UpdateValues(SensorConfig sensorConfig)
        {
            SensorType = sensorConfig.SensorType;
            SensorIdMin = sensorConfig.SensorIdMin;
            SensorIdMax = sensorConfig.SensorIdMax;
            MinDigital = sensorConfig.MinDigital;
            MaxDigital = sensorConfig.MaxDigital;
            MinMeasurement = sensorConfig.MinMeasurement;
            MaxMeasurement = sensorConfig.MaxMeasurement;
            MinValue = sensorConfig.MinValue;
            MaxValue = sensorConfig.MaxValue;
            YellowRange = sensorConfig.YellowRange;
            CautionMin = sensorConfig.CautionMin;
            CautionMax = sensorConfig.CautionMax;
            UnitConverterValue = sensorConfig.UnitConverterValue;
        }
    }
}
