/*
 * Converts vehicles between the data-layer Vehicle entity and the shape exchanged over the API.
 * The constructor reads an entity, puts placeholders into empty text fields such as Name, Make and
 * Model, flattens the last box's serial number into DeviceId and maps sensors through
 * ApiVehicleSensor.FromData. ToDataVehicle writes the API values back onto a new or existing
 * entity. JsonProperty attributes fix the snake_case keys, and JsonIgnore keeps LastBox and
 * Picture out of JSON, so the picture travels only as Image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using selmelia.Contracts.Enums;
using selmelia.Contracts.Extensions;
using selmelia.Core.Extensions;
using selmelia.Data.Entities;

namespace selmelia.Core.API.Models
{
    public class ApiVehicle
    {
        public ApiVehicle()
        {
        }
        /// <summary>
        /// Missing values become placeholders: "n/a" for text, "0" for Power and Capacity,
        /// "000-00000" when there is no last box or no serial, and 1979 when ConstructionYear is
        /// null. A null Sensors collection yields an empty list.
        /// </summary>
        public ApiVehicle(Vehicle dataVehicle)
        {
            Id = dataVehicle.ApiId;
            Name = dataVehicle.Name.NullWhenEmpty() ?? "n/a";
            DeviceId = dataVehicle.LastBox?.SerialNumber?.NullWhenEmpty() ?? "000-00000";
            Make = dataVehicle.Make.NullWhenEmpty() ?? "n/a";
            Model = dataVehicle.Model.NullWhenEmpty() ?? "n/a";
            Stroke = (int)dataVehicle.Stroke;
            Power = dataVehicle.Power.NullWhenEmpty().NullWhenEmpty() ?? "0";
            Capacity = dataVehicle.Capacity.NullWhenEmpty() ?? "0";
            // Null results from FromData are dropped. Distinct removes repeats using
            // ApiVehicleSensor's own equality.
            Sensors = dataVehicle.Sensors?.Select(ApiVehicleSensor.FromData).Where(s => s != null).Distinct().ToList() ?? new List<ApiVehicleSensor>();
            Cylinders = dataVehicle.Cylinder;
            Combustion = (int)dataVehicle.Combustion;
            ConstructionYear = dataVehicle.ConstructionYear ?? 1979;
            Picture = dataVehicle.Picture;
            // Image holds the picture converted by NameToBase64String, and stays null when Picture
            // is null.
            Image = dataVehicle.Picture?.NameToBase64String();
            CreatedAt = dataVehicle.CreatedAt;
            UpdatedAt = dataVehicle.UpdatedAt;
            DeletedAt = dataVehicle.DeletedAt;
        }

        /// <summary>
        /// When an entity is passed in, it is reused, so only the fields set below change on it;
        /// DeletedAt, sensors and the box are never written back. Make and Model pass through
        /// NullWhenEmptyOrNa, while Name, Capacity and Power are copied unchanged.
        /// </summary>
        public Vehicle ToDataVehicle(Vehicle data = null)
        {
            if (data == null)
                data = new Vehicle();

            data.ApiId = Id;
            data.Name = Name;
            data.Make = Make.NullWhenEmptyOrNa();
            data.Model = Model.NullWhenEmptyOrNa();
            data.Cylinder = Cylinders;
            data.Stroke = (StrokeOption) Stroke;
            // A null Combustion is stored as option 0.
            data.Combustion = (CombustionOption) (Combustion ?? 0);
            data.ConstructionYear = ConstructionYear;
            data.Capacity = Capacity;
            data.Power = Power;
            // The picture is rebuilt from Image, not from the JSON-ignored Picture property.
            data.Picture = Image.Base64StringToName();
            // ToUniversalTime treats values of Unspecified kind as local time, so times without a
            // zone are shifted by the local offset.
            data.UpdatedAt = UpdatedAt.ToUniversalTime();
            data.CreatedAt = CreatedAt.ToUniversalTime();
            return data;
        }

        public override string ToString()
        {
            return $"[Id: { Id }, Name: { Name }]";
        }

        public int? Id { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public Box LastBox { get; set; }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        public string Make { get; set; }

        public string Model { get; set; }

        public int Stroke { get; set; }

        public string Power { get; set; }

        public string Capacity { get; set; }

        public int Cylinders { get; set; }

        /// <summary>
        /// Defaults to an empty list, so a JSON body without sensor_map still leaves a non-null
        /// list.
        /// </summary>
        [JsonProperty("sensor_map")]
        public List<ApiVehicleSensor> Sensors { get; set; } = new List<ApiVehicleSensor>();

        public int? Combustion { get; set; }

        [JsonProperty("construction_year")]
        public int? ConstructionYear { get; set; }

        public string Image { get; set; }

        [JsonIgnore]
        public string Picture { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }
    }
}
