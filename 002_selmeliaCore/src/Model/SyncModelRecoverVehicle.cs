using selmelia.Core.API.Models;
using selmelia.Data.Entities;
using System.Collections.Generic;

namespace selmelia.Core.Model
{
    /// <summary>
    /// Sync recover vehicle model.
    /// </summary>
    public class SyncModelRecoverVehicle
    {
        /// <summary>
        /// Gets or sets the sensors.
        /// </summary>
        public List<ApiVehicleSensor> Sensors { get; set; }

        /// <summary>
        /// Gets or sets the vehicle.
        /// </summary>
        public selmelia.Data.Entities.Vehicle Vehicle { get; set; }
    }
}
