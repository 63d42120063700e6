/*
 * Groups ApiAlarm records under a single Alarms list property.
 */
using System.Collections.Generic;

namespace selmelia.Core.API.Models
{
    public class ApiAlarms
    {
        public List<ApiAlarm> Alarms { get; set; }
    }
}
