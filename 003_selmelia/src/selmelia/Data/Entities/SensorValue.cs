/*
 * One stored sensor reading: a nullable sensor id, the sensor type, one required raw integer plus
 * two optional ones, and the time of the reading.
 */
using selmelia.Contracts.Enums;
using selmelia.Data.Entities.Bases;
using System;

namespace selmelia.Data.Entities
{
    public class SensorValue : BaseEntity
    {
        public int? SensorId { get; set; }
        public SensorTypeOption SensorType { get; set; }
        public int RawValue { get; set; }
        /// <summary>
        /// RawValue2 and RawValue3 are nullable, so a reading can store one, two or three raw
        /// integers.
        /// </summary>
        public int? RawValue2 { get; set; }
        public int? RawValue3 { get; set; }
        public DateTime Time { get; set; }
    }
}
