/*
 * Converts sensor values between metric and imperial units. ToOther and ToSi pick a conversion by
 * sensor type and undo each other case by case, so a value converted one way and back returns up
 * to floating-point rounding. Types with no case pass through unchanged. ToOtherIfNeeded and
 * ToSiIfNeeded read the global Settings.Unit on each call and convert only when it is
 * UnitTypeOption.Other.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using selmelia.Core.Helpers;

namespace selmelia.Core.Extensions
{
    public static class UnitExtensions
    {
        /// <summary>
        /// Bar-to-psi factor; the millibar factor below is this value divided by 1000.
        /// </summary>
        public static double BarToPsiConverter = 14.5038;
        public static double MBarToPsiConverter = 0.0145038;

        public static double GradCelsiusToFahrenheit(double value)
        {
            // 100 °C gives 1.8 × 100 + 32 = 212 °F.
            return 1.8 * value + 32.0;
        }
        public static double FahrenheitToGradCelsius(double value)
        {
            // 5.0 keeps the division in floating point, since 5 / 9 with integers would be 0; 212
            // °F gives 100 °C.
            return 5.0 / 9 * (value - 32);
        }
        public static double KmHToMph(double value)
        {
            // 100 km/h gives 62.137 mph, and MphToKmh divides by the same factor to go back.
            return value * 0.62137;
        }
        public static double MphToKmh(double value)
        {
            return value / 0.62137;
        }
        public static double ToOtherIfNeeded(this double value, SensorTypeOption sensor)
        {
            // Since the setting is read at call time, changing Settings.Unit affects every later
            // conversion but not values converted earlier.
            return Settings.Unit == UnitTypeOption.Other ? value.ToOther(sensor) : value;
        }

        public static double ToSiIfNeeded(this double value, SensorTypeOption sensor)
        {
            return Settings.Unit == UnitTypeOption.Other ? value.ToSi(sensor) : value;
        }

        /// <summary>
        /// Converts the value to imperial unit which was convertes to SI 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sensor"></param>
        /// <returns></returns>
        public static double ToOther(this double value, SensorTypeOption sensor)
        {
            // Each case here has a mirror in ToSi, and a type added to only one switch would
            // convert one way and pass through unchanged the other.
            switch (sensor)
            {
                case SensorTypeOption.StaticPressure:
                case SensorTypeOption.AmbientPressure:
                    // Millibar to psi: 1013 mbar gives about 14.69 psi.
                    return value * MBarToPsiConverter;

                case SensorTypeOption.AmbientTemperature:
                case SensorTypeOption.BatteryTemperature:
                case SensorTypeOption.CoolantTemperature:
                case SensorTypeOption.OilTemperature:
                case SensorTypeOption.EngineTemperature:
                case SensorTypeOption.WaterTemperature:
                case SensorTypeOption.OutletWaterTemperature:
                case SensorTypeOption.FuelTemperature:
                case SensorTypeOption.IntakeAirTemperature:
                case SensorTypeOption.RearBrakeTemperature:
                case SensorTypeOption.FrontBrakeTemperature:
                    return GradCelsiusToFahrenheit(value);

                case SensorTypeOption.DynamicPressure:
                case SensorTypeOption.FuelPressure:
                case SensorTypeOption.ManifoldPressure:
                case SensorTypeOption.EnginePressure:
                    // Bar to psi: 2 bar gives 29.0076 psi.
                    return value * BarToPsiConverter;
                case SensorTypeOption.Speed:
                    return KmHToMph(value);
                // RPM, lambda, voltage and other unlisted types keep their value, in line with
                // UnitText, which labels them the same for every unit setting.
                default:
                    return value;
            }
        }

        /// <summary>
        /// Converts the imperial unit to si 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sensor"></param>
        /// <returns></returns>
        public static double ToSi(this double value, SensorTypeOption sensor)
        {
            switch (sensor)
            {
                case SensorTypeOption.StaticPressure:
                case SensorTypeOption.AmbientPressure:
                    // Dividing by the same factor undoes ToOther: 14.69 psi gives about 1013 mbar.
                    return value / MBarToPsiConverter;

                case SensorTypeOption.AmbientTemperature:
                case SensorTypeOption.BatteryTemperature:
                case SensorTypeOption.CoolantTemperature:
                case SensorTypeOption.OilTemperature:
                case SensorTypeOption.EngineTemperature:
                case SensorTypeOption.WaterTemperature:
                case SensorTypeOption.OutletWaterTemperature:
                case SensorTypeOption.FuelTemperature:
                case SensorTypeOption.IntakeAirTemperature:
                case SensorTypeOption.RearBrakeTemperature:
                case SensorTypeOption.FrontBrakeTemperature:
                    return FahrenheitToGradCelsius(value);

                case SensorTypeOption.DynamicPressure:
                case SensorTypeOption.FuelPressure:
                case SensorTypeOption.ManifoldPressure:
                case SensorTypeOption.EnginePressure:
                    // 29.0076 psi divided by 14.5038 gives back 2 bar.
                    return value / BarToPsiConverter;
                case SensorTypeOption.Speed:
                    return MphToKmh(value);
                default:
                    return value;
            }
        }
    }
}
