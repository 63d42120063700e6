/*
 * Enumerates the sensor kinds used in API payloads, with fixed numeric values from zero to seven.
 */
namespace selmelia.Core.API.Models
{
    public enum ApiSensorType
    {
        Rpm = 0,
        Oil = 1,
        Cool = 2,
        Gps = 3,
        Comp = 4,
        Lambda = 5,
        Hot = 6,
        Voltage = 7
    }
}
