/*
 * Maps sensor types to numeric IDs, where several types share one ID and every unlisted type
 * returns null, so callers must handle a missing ID.
 */
using selmelia.Contracts.Enums;

namespace selmelia.Core.Extensions
{
    public static class SensorTypeToApiId
    {
        public static int? ToApiId(this SensorTypeOption sensorType)
        {
            switch (sensorType)
            {
                case SensorTypeOption.Speed: // Speedometer
                    return 1;

                case SensorTypeOption.RPM: // Tachometer
                    return 2;

                // Types are paired onto one ID here and below, so an ID cannot be mapped back to a
                // single sensor type.
                case SensorTypeOption.CoolantTemperature:
                case SensorTypeOption.WaterTemperature:
                    return 3;

                case SensorTypeOption.IntakeAirTemperature:
                case SensorTypeOption.FuelTemperature:
                    return 4;

                case SensorTypeOption.FuelPressure:
                case SensorTypeOption.EnginePressure:
                    return 5;

                case SensorTypeOption.BatteryTemperature:
                case SensorTypeOption.EngineTemperature:
                    return 6;

                case SensorTypeOption.InputVoltage: // Voltmeter
                    return 7;

                case SensorTypeOption.RearBrakeTemperature:
                case SensorTypeOption.FrontBrakeTemperature:
                    return 8;

                case SensorTypeOption.Lambda: // Lambda
                case SensorTypeOption.FuelLambda:
                    return 9;

                // Unlisted types, including OilTemperature, ManifoldPressure, AmbientPressure and
                // every type IsEditable reports as false, get null rather than an exception.
                default:
                    return null;
            }
        }
    }
}
