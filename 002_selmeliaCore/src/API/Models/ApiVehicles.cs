/*
 * Groups ApiVehicle entries under a single Vehicles list property.
 */
using System.Collections.Generic;

namespace selmelia.Core.API.Models
{
    public class ApiVehicles
    {
        public List<ApiVehicle> Vehicles { get; set; }
    }
}
