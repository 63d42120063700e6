/*
 * Converts a stored sensor entity into an API model holding a nullable id, a sensor type
 * serialized by enum name under "sensor_type_key", and a counter, and compares instances by those
 * three values. FromData asks the type mapper for both the API type and the counter and returns
 * null when either mapping or the id is missing. Equals and GetHashCode read the same fields, so
 * they must change together.
 */
using System;
using selmelia.Data.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace selmelia.Core.API.Models
{
    /// <summary>
    /// Whenever a change is made, note that <see cref="Equals(selmelia.Core.API.Models.ApiVehicleSensor)"/>
    /// needs to be updated as well.
    /// </summary>
    public class ApiVehicleSensor : IEquatable<ApiVehicleSensor>
    {
        public int? Id { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("sensor_type_key")]
        public ApiSensorType Type { get; set; }

        public int Counter { get; set; }

        public ApiVehicleSensor()
        {
        }

        public static ApiVehicleSensor FromData(Sensor sensor)
        {
            var sensorType = SensorTypeToApi.ToApiType(sensor.SensorType);
            var counter = SensorTypeToApi.ToApiCounter(sensor.SensorType);
            if (sensorType == null || counter == null || sensor.SensorId == null)
                return null;
            // Voltage sensors are left out even when they map cleanly, so callers must expect null
            // for them.
            if (sensorType == ApiSensorType.Voltage)
            {
                return null;
            }
            return new ApiVehicleSensor {Id = sensor.SensorId.Value, Type = (ApiSensorType) sensorType, Counter = (int) counter};
        }

        public bool Equals(ApiVehicleSensor other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id && Type == other.Type && Counter == other.Counter;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Checking the exact runtime type keeps a subclass instance from equaling a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((ApiVehicleSensor) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes like Id 0, but Equals still tells them apart.
                var hashCode = Id.GetValueOrDefault();
                hashCode = (hashCode * 397) ^ (int) Type;
                hashCode = (hashCode * 397) ^ Counter;
                return hashCode;
            }
        }

        public override string ToString()
        {
            return $"[Id: {Id}, Type: {Type}, Counter: {Counter}]";
        }
    }
}
