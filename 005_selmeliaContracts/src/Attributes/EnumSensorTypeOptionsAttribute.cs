/*
 * Marks SensorTypeOption fields with a gauge category and finds the category for a given value by
 * reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using selmelia.Contracts.Enums;

namespace selmelia.Contracts.Attributes
{
    /// <summary>
    /// Gauge category of a SensorTypeOption member; one member of each group of equal values carries it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumSensorTypeOptionsAttribute : Attribute
    {
        public EnumSensorTypeOptionsAttribute(CategorySensorTypeOption category)
        {
            Category = category;
        }

        public CategorySensorTypeOption Category { get; }

        /// <summary>
        /// Aliases share a value, so Get scans every field equal to sensorType (Rpm, MurphyPressure
        /// and the rest for 1) and takes the first attribute found; a group without one, such as 9,
        /// gives None.
        /// </summary>
        public static CategorySensorTypeOption Get(SensorTypeOption sensorType)
        {
            return typeof(SensorTypeOption).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => (SensorTypeOption)f.GetValue(null) == sensorType)
                .Select(f => f.GetCustomAttribute<EnumSensorTypeOptionsAttribute>())
                .FirstOrDefault(a => a != null)?.Category ?? CategorySensorTypeOption.None;
        }
    }
}
