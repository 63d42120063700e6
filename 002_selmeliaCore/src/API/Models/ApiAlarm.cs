/*
 * Carries one alarm from the API: its id, source device id and trigger time.
 */
using System;

namespace selmelia.Core.API.Models
{
    public class ApiAlarm
    {
        public int Id { get; set; }

        public int DeviceId { get; set; }

        public DateTime TriggeredAt { get; set; }
    }
}
