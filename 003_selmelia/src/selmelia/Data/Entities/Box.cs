using System;
using selmelia.Data.Entities.Bases;

namespace selmelia.Data.Entities
{
    /// <summary>
    /// A box known to the app. LastAccess is DateTime.MinValue until it was connected; MacAddress
    /// "ffffffffffff" means unknown.
    /// </summary>
    public class Box : BaseEntity
    {
        public Guid? BluetoothDeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public bool IsAlarmActivated { get; set; }
        public string PhoneNumber1 { get; set; }
        public string PhoneNumber2 { get; set; }
        public DateTime LastAccess { get; set; }
        public string MacAddress { get; set; }
    }
}
