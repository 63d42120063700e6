/*
 * Groups Device entries under a single Devices list property.
 */
using System.Collections.Generic;

namespace selmelia.Core.API.Models
{
    public class ApiDevices
    {
        public List<Device> Devices { get; set; }
    }
}
