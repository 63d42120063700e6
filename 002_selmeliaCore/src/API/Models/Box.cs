/*
 * Maps a box record between the API model and the data entity in both directions. The entity
 * constructor copies the fields in, and ToDataBox copies the same fields back out. Id is copied in
 * neither direction, so a model built from an entity keeps Id at zero, and ToDataBox leaves the
 * entity's own key untouched.
 */
using System;

namespace selmelia.Core.API.Models
{
    public class Box
    {
        /// <summary>
        /// Leaves every property at its default value, including a null BluetoothDeviceId.
        /// </summary>
        public Box() { }

        public Box(selmelia.Data.Entities.Box data)
        {
            LastAccess = data.LastAccess;
            BluetoothDeviceId = data.BluetoothDeviceId;
            Name = data.Name;
            PhoneNumber1 = data.PhoneNumber1;
            PhoneNumber2 = data.PhoneNumber2;
            SerialNumber = data.SerialNumber;
            IsAlarmActivated = data.IsAlarmActivated;
            CreatedAt = data.CreatedAt;
            UpdatedAt = data.UpdatedAt;
            MacAddress = data.MacAddress;
        }

        /// <summary>
        /// Passing an existing entity updates it in place and returns that same instance; passing
        /// null creates a new entity, so one method serves both create and update.
        /// </summary>
        public selmelia.Data.Entities.Box ToDataBox(selmelia.Data.Entities.Box data = null)
        {
            data = data ?? new selmelia.Data.Entities.Box();

            data.LastAccess = LastAccess;
            data.Name = Name;
            data.PhoneNumber1 = PhoneNumber1;
            data.PhoneNumber2 = PhoneNumber2;
            data.SerialNumber = SerialNumber;
            data.IsAlarmActivated = IsAlarmActivated;
            data.CreatedAt = CreatedAt;
            data.UpdatedAt = UpdatedAt;
            data.BluetoothDeviceId = BluetoothDeviceId;
            data.MacAddress = MacAddress;

            return data;
        }

        public Guid? BluetoothDeviceId { get; set; }

        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public bool IsAlarmActivated { get; set; }

        public string PhoneNumber1 { get; set; }

        public string PhoneNumber2 { get; set; }

        public DateTime LastAccess { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public string MacAddress { get; set; }

        public int Id { get; set; }
    }
}
