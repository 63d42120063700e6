/*
 * Translates between the API's coarse sensor categories, each paired with a channel counter, and
 * the app's finer SensorTypeOption values. ToSensorTypes expands one category and counter into the
 * internal types it covers. ToApiType and ToApiCounter take an internal type back to its category
 * and its channel. Used together they round-trip: VehicleOilPressure2 gives Oil and 2, and
 * ToSensorTypes(Oil, 2) returns VehicleOilTemp2 and VehicleOilPressure2.
 */
using System.Collections.Generic;
using selmelia.Contracts.Enums;

namespace selmelia.Core.API.Models
{
    public static class SensorTypeToApi
    {
        /// <summary>
        /// Only a counter of exactly 2 selects the second-channel variants; 1, 0, 3 or any other
        /// value selects the first. Rpm, Gps and Voltage ignore the counter, so Gps with counter 2
        /// still yields VehicleGps and VehicleSpeed. A new list is built on each call, so callers
        /// may change it.
        /// </summary>
        public static List<SensorTypeOption> ToSensorTypes(this ApiSensorType type, int counter)
        {
            switch (type)
            {
                case ApiSensorType.Rpm:
                    return new List<SensorTypeOption>{SensorTypeOption.VehicleRev};
                case ApiSensorType.Oil:
                    // Oil expands to two internal types, temperature and pressure, both on the
                    // channel the counter chooses.
                    return new List<SensorTypeOption>
                        {counter == 2 ? SensorTypeOption.VehicleOilTemp2 : SensorTypeOption.VehicleOilTemp, counter == 2 ? SensorTypeOption.VehicleOilPressure2 : SensorTypeOption.VehicleOilPressure};
                case ApiSensorType.Cool:
                    return new List<SensorTypeOption>
                        {counter == 2 ? SensorTypeOption.VehicleFuelConsum2 : SensorTypeOption.VehicleFuelConsum};
                case ApiSensorType.Gps:
                    return new List<SensorTypeOption>
                        {SensorTypeOption.VehicleGps, SensorTypeOption.VehicleSpeed};
                case ApiSensorType.Comp:
                    return new List<SensorTypeOption>
                        {counter == 2 ? SensorTypeOption.VehicleCompression2 : SensorTypeOption.VehicleCompression};
                case ApiSensorType.Lambda:
                    return new List<SensorTypeOption>
                        {counter == 2 ? SensorTypeOption.VehicleLambda2 : SensorTypeOption.VehicleLambda};
                case ApiSensorType.Hot:
                    return new List<SensorTypeOption>
                        {counter == 2 ? SensorTypeOption.VehicleExhaust2 : SensorTypeOption.VehicleExhaust};
                case ApiSensorType.Voltage:
                    return new List<SensorTypeOption> {SensorTypeOption.VehicleVoltage};
                // Unlisted categories return an empty list, not null, so callers can iterate
                // without a null check.
                default:
                    return new List<SensorTypeOption>();
            }
        }

        /// <summary>
        /// Several internal types collapse onto one category, so the channel is lost here and must
        /// come from ToApiCounter. Types with no API category return null.
        /// </summary>
        public static ApiSensorType? ToApiType(this SensorTypeOption sensorType)
        {
            switch (sensorType)
            {
                case SensorTypeOption.VehicleSpeed:
                case SensorTypeOption.VehicleGps:
                    return ApiSensorType.Gps;
                case SensorTypeOption.VehicleRev:
                    return ApiSensorType.Rpm;
                case SensorTypeOption.VehicleCompression:
                case SensorTypeOption.VehicleCompression2:
                    return ApiSensorType.Comp;
                case SensorTypeOption.VehicleFuelConsum:
                case SensorTypeOption.VehicleFuelConsum2:
                    return ApiSensorType.Cool;
                case SensorTypeOption.VehicleOilTemp:
                case SensorTypeOption.VehicleOilPressure:
                case SensorTypeOption.VehicleOilTemp2:
                case SensorTypeOption.VehicleOilPressure2:
                    return ApiSensorType.Oil;
                case SensorTypeOption.VehicleVoltage:
                    return ApiSensorType.Voltage;
                case SensorTypeOption.VehicleExhaust:
                case SensorTypeOption.VehicleExhaust2:
                    return ApiSensorType.Hot;
                case SensorTypeOption.VehicleLambda:
                case SensorTypeOption.VehicleLambda2:
                    return ApiSensorType.Lambda;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns 1 for first-channel and single-channel types and 2 for the second-channel
        /// variants. Any type not listed returns null. VehicleGps is among them, so for it
        /// ToApiType gives Gps while this gives no counter.
        /// </summary>
        public static int? ToApiCounter(this SensorTypeOption sensorType)
        {
            switch (sensorType)
            {
                case SensorTypeOption.VehicleSpeed:
                case SensorTypeOption.VehicleRev:
                    return 1;
                case SensorTypeOption.VehicleCompression:
                    return 1;
                case SensorTypeOption.VehicleCompression2:
                    return 2;
                case SensorTypeOption.VehicleFuelConsum:
                    return 1;
                case SensorTypeOption.VehicleFuelConsum2:
                    return 2;
                case SensorTypeOption.VehicleOilTemp:
                case SensorTypeOption.VehicleOilPressure:
                    return 1;
                case SensorTypeOption.VehicleOilTemp2:
                case SensorTypeOption.VehicleOilPressure2:
                    return 2;
                case SensorTypeOption.VehicleVoltage:
                    return 1;
                case SensorTypeOption.VehicleExhaust:
                case SensorTypeOption.VehicleLambda:
                    return 1;
                case SensorTypeOption.VehicleExhaust2:
                case SensorTypeOption.VehicleLambda2:
                    return 2;
                default:
                    return null;
            }
        }
    }
}
