/*
 * Shapes a box entity into the device form used by the API, with Newtonsoft.Json attributes
 * renaming the two date fields.
 */
using Newtonsoft.Json;
using System;

namespace selmelia.Core.API.Models
{
    public class Device
    {
        public Device() { }

        public Device(selmelia.Data.Entities.Box data)
        {
            // The box serial number, not the entity key, becomes the device Id.
            Id = data.SerialNumber;
            Name = data.Name;
            // A null MAC address is replaced by a fixed placeholder, so Mac is never null after
            // this constructor.
            Mac = data.MacAddress ?? "ffffffffffff";
            CreatedAt = data.CreatedAt;
            UpdatedAt = data.UpdatedAt;
        }

        public string Id { get; set; }

        public string Mac { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Serialized as registered_at, so the JSON name differs from the property name.
        /// </summary>
        [JsonProperty("registered_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
    }
}
