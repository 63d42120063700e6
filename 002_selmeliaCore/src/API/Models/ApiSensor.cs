/*
 * Holds a sensor's id, its vehicle id, its last update time and a list of ApiSensorLimit entries,
 * each with default and user bounds.
 */
using System;
using System.Collections.Generic;

namespace selmelia.Core.API.Models
{
    public class ApiSensor
    {
        public ApiSensor()
        {
        }

        public int Id { get; set; }

        public List<ApiSensorLimit> Limits { get; set; }

        public int VehicleId { get; set; }

        public DateTime UpdatedAt { get; set; }

    }
}
