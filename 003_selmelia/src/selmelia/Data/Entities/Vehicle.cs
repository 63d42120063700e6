/*
 * Vehicle entity that can be synchronised through ApiId and DeletedAt. It holds descriptive engine
 * data, a link to its last Box and its list of Sensors, and a flag that marks demo entries.
 */
using selmelia.Contracts.Enums;
using selmelia.Data.Entities.Bases;
using System.Collections.Generic;

namespace selmelia.Data.Entities
{
    public class Vehicle : BaseSyncEntity
    {
        public string Name { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Picture { get; set; }
        public StrokeOption Stroke { get; set; }
        public int Cylinder { get; set; }
        public CombustionOption Combustion { get; set; }
        public int? ConstructionYear { get; set; }
        public string Capacity { get; set; }
        public string Power { get; set; }

        /// <summary>
        /// LastBox and Sensors are references to other entities and can be null when they are not
        /// loaded or not set.
        /// </summary>
        public Box LastBox { get; set; }
        public List<Sensor> Sensors { get; set; }

        public bool IsDemoEntry { get; set; }

        /// <summary>
        /// Shows only Id and Name, for example Id 3 and Name Truck give "[Vehicle Id=3
        /// Name=Truck]".
        /// </summary>
        public override string ToString()
        {
            return $"[Vehicle Id={this.Id} Name={this.Name}]";
        }
    }
}
