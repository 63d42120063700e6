/*
 * Holds one reading as a required raw integer plus two optional raw integers.
 */
namespace selmelia.Core.Bluetooth.Definitions.Sensors.Values
{
    public interface ISensorValue
    {
        int RawValue { get; }
        int? RawValue2 { get; }
        int? RawValue3 { get; }
    }
}
