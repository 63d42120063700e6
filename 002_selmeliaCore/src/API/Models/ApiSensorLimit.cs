/*
 * Pairs a limit's default and user-set ranges, each an ApiSensorLimitValues, with the limit's id
 * and update time.
 */
using System;
using Newtonsoft.Json;

namespace selmelia.Core.API.Models
{
    public class ApiSensorLimit
    {
        public int Id { get; set; }

        public ApiSensorLimitValues Default { get; set; }

        public ApiSensorLimitValues User { get; set; }

        public DateTime UpdatedAt { get; set; }

    }
}
