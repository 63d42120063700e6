namespace selmelia.Contracts.Enums
{
    /// <summary>
    /// Gauge category of a sensor kind (see EnumSensorTypeOptionsAttribute).
    /// </summary>
    public enum CategorySensorTypeOption
    {
        None = 0,
        Pressure,
        Temperature,
        Level,
        Voltage,
        Oilpressure,
        Rotation,
        OilPressureBar,
        Adblue
    }
}
