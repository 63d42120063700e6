using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Core.ViewModels.MainBox
{
    /// <summary>
    /// A found box in the connect list; two entries for the same device are equal.
    /// </summary>
    public class BoxModel
    {
        public BoxModel(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; }

        public string Name => Device.Name;

        public override bool Equals(object obj)
        {
            return obj is BoxModel other && Device.Id == other.Device.Id;
        }

        public override int GetHashCode()
        {
            return Device.Id.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Device.Name} ({Device.Id})";
        }
    }
}
