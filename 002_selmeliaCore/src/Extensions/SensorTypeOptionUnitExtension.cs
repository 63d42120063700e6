/*
 * Chooses the unit label shown next to a sensor value. Where a type has two units,
 * UnitTypeOption.Other selects the imperial label and every other setting the metric one. These
 * are the same types and unit pairs that UnitExtensions.ToOther converts.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using selmelia.Core.Resources;

namespace selmelia.Core.Extensions
{
    public static class SensorTypeOptionUnitExtension
    {
        public static string UnitText(this SensorTypeOption type, UnitTypeOption unit)
        {
            switch (type)
            {
                case SensorTypeOption.RPM:
                    return Strings.UnitRPM;
                case SensorTypeOption.Speed:
                    // km/h by default, mph with Other, matching KmHToMph in ToOther.
                    return unit == UnitTypeOption.Other ? Strings.UnitMpH : Strings.UnitKmH;

                case SensorTypeOption.GPS:
                    return Strings.UnitGps;

                // These two are labelled in millibar, while the pressures below use bar. ToOther
                // converts each group with its own factor, so label and value stay consistent.
                case SensorTypeOption.StaticPressure:
                case SensorTypeOption.AmbientPressure:
                    return unit == UnitTypeOption.Other ? Strings.UnitPsi : Strings.UnitMbar;

                case SensorTypeOption.FuelPressure:
                case SensorTypeOption.ManifoldPressure:
                case SensorTypeOption.EnginePressure:
                    return unit == UnitTypeOption.Other ? Strings.UnitPsi : Strings.UnitBar;

                case SensorTypeOption.IntakeAirTemperature:
                case SensorTypeOption.CoolantTemperature:
                case SensorTypeOption.BatteryTemperature:
                case SensorTypeOption.EngineTemperature:
                case SensorTypeOption.OilTemperature:
                case SensorTypeOption.AmbientTemperature:
                case SensorTypeOption.WaterTemperature:
                case SensorTypeOption.OutletWaterTemperature:
                case SensorTypeOption.RearBrakeTemperature:
                case SensorTypeOption.FrontBrakeTemperature:
                case SensorTypeOption.FuelTemperature:
                    return unit == UnitTypeOption.Other ? Strings.UnitFahrenheit : Strings.UnitCelsius;

                case SensorTypeOption.FuelLambda:
                case SensorTypeOption.Lambda:
                    return Strings.UnitLambda;

                case SensorTypeOption.InputVoltage:
                case SensorTypeOption.Voltage:
                    return Strings.UnitVoltage;

                case SensorTypeOption.Humidity:
                    return Strings.UnitHumidity;

                case SensorTypeOption.Gyroscope:
                    return Strings.UnitGyro;

                case SensorTypeOption.Accelerometer:
                    return Strings.UnitAccelerometer;

                case SensorTypeOption.Magnetometer:
                    return Strings.UnitMagnetometer;

                // Throttle gets an empty label rather than falling through to the default.
                case SensorTypeOption.Throttle:
                    return "";

                // Any type not listed, such as DynamicPressure, I1 or AngularVelocity, is labelled
                // with the offline text instead of a unit.
                default:
                    return Strings.SensorOffline;
            }
        }
    }



}
