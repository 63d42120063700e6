/*
 * Gives each sensor type a display order equal to its index in a fixed 25-entry list, so
 * TO_VehicleSpeedBike gets 0, Rpm 1 and Impact_MaxImpactForceSumZ 24. Every type missing from the
 * list shares 200, which places it after all listed types. The list is rebuilt on every call.
 */
using selmelia.Contracts.Enums;
using System.Collections.Generic;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public static class SensorsSortId
    {
        public static int GetSensorSortId(this SensorTypeOption sensorType)
        {
            // The order of this list is the display order; inserting an entry shifts the sort id
            // of every entry after it.
            var sortId = new List<SensorTypeOption>
            {
                SensorTypeOption.TO_VehicleSpeedBike,
                SensorTypeOption.Rpm,
                SensorTypeOption.VoltageExternal,
                SensorTypeOption.TO_EngineHour,
                SensorTypeOption.TO_EngineTime,
                SensorTypeOption.TO_Temperature4_RearSuspension,
                SensorTypeOption.TO_Temperature3_FrontSuspension,
                SensorTypeOption.TO_Temperature1_Brake,
                SensorTypeOption.TO_Temperature2_Brake,
                SensorTypeOption.TO_Temperature6_RearWheel,
                SensorTypeOption.TO_Temperature5_FrontWheel,
                SensorTypeOption.TO_Temperature7_Chain,
                SensorTypeOption.TO_Humidity1_Helmet,
                SensorTypeOption.TO_Humidity2_Jacket,
                SensorTypeOption.TO_Humidity3_Pants,
                SensorTypeOption.TO_Humidity4_Gloves,
                SensorTypeOption.TO_Humidity5_FrontWheel,
                SensorTypeOption.TO_Humidity6_RearWheel,
                SensorTypeOption.Voltage,
                SensorTypeOption.GPS_Speed,
                SensorTypeOption.GPS_Height,
                SensorTypeOption.GPS_GpsVisualization,
                SensorTypeOption.GPS_Distance,
                SensorTypeOption.Impact_CurrentImpactForceSumZ,
                SensorTypeOption.Impact_MaxImpactForceSumZ
            }.IndexOf(sensorType);
            // IndexOf yields -1 for a type not in the list, and that becomes 200, above the listed
            // range of 0 to 24.
            return sortId < 0 ? 200 : sortId;
        }
    }
}
