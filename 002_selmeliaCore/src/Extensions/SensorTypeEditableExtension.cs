/*
 * Classifies each sensor type as user-editable or not. The first group of cases returns true and
 * the second returns false. Any type in neither group, such as DynamicPressure, I1 or
 * AngularVelocity, throws ArgumentOutOfRangeException, so a new sensor type has to be placed in
 * one group before callers reach it with that type.
 */
using System;
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using selmelia.Core.Resources;

namespace selmelia.Core.Extensions
{
    public static class SensorTypeEditableExtension
    {
        public static bool IsEditable(this SensorTypeOption sensorType)
        {
            switch (sensorType)
            {
                // These types return true. Among them, only OilTemperature, ManifoldPressure and
                // AmbientPressure get no ID from ToApiId.
                case SensorTypeOption.Speed:
                case SensorTypeOption.IntakeAirTemperature:
                case SensorTypeOption.CoolantTemperature:
                case SensorTypeOption.BatteryTemperature:
                case SensorTypeOption.EngineTemperature:
                case SensorTypeOption.OilTemperature:
                case SensorTypeOption.WaterTemperature:
                case SensorTypeOption.RearBrakeTemperature:
                case SensorTypeOption.FrontBrakeTemperature:
                case SensorTypeOption.FuelTemperature:
                case SensorTypeOption.FuelPressure:
                case SensorTypeOption.ManifoldPressure:
                case SensorTypeOption.EnginePressure:
                case SensorTypeOption.AmbientPressure:
                case SensorTypeOption.InputVoltage:
                case SensorTypeOption.FuelLambda:
                case SensorTypeOption.Lambda:
                case SensorTypeOption.RPM:
                    return true;

                // These types return false, and ToApiId returns null for each of them.
                case SensorTypeOption.AmbientTemperature:
                case SensorTypeOption.OutletWaterTemperature:
                case SensorTypeOption.Humidity:
                case SensorTypeOption.StaticPressure:
                case SensorTypeOption.Throttle:
                case SensorTypeOption.Gyroscope:
                case SensorTypeOption.Voltage:
                case SensorTypeOption.Accelerometer:
                case SensorTypeOption.GPS:
                case SensorTypeOption.Magnetometer:
                    return false;

                default:
                    throw new ArgumentOutOfRangeException(nameof(sensorType), sensorType, null);
            }
        }
    }
}
