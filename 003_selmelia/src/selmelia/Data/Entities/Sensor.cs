using System.ComponentModel.DataAnnotations.Schema;
using selmelia.Contracts.Enums;
using selmelia.Contracts.Models;
using selmelia.Data.Entities.Bases;

namespace selmelia.Data.Entities
{
    /// <summary>
    /// A sensor of a vehicle with its user limits. SensorId is the box/API sensor id.
    /// </summary>
    public class Sensor : BaseEntity
    {
        public int? SensorId { get; set; }
        public SensorTypeOption SensorType { get; set; }
        public SensorConfig SensorConfig { get; set; }
        public Vehicle Vehicle { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double YellowRange { get; set; }
        public double CautionMin { get; set; }
        public double CautionMax { get; set; }
        public string SensorNamedByUser { get; set; }

        /// <summary>
        /// The server's sensor id is the one kept in SensorId.
        /// </summary>
        [NotMapped]
        public int? ApiSensorId => SensorId;

        [NotMapped]
        public SensorKey SensorKey => new SensorKey(SensorType, SensorId);

        public override string ToString()
        {
            return $"[Sensor Id={Id} SensorId={SensorId} SensorType={SensorType}]";
        }
    }
}
