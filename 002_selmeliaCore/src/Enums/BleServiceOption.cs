/*
 * Names the two Bluetooth services, sensors at zero and firmware update at one.
 */
namespace selmelia.Core.Enums
{
    public enum BleServiceOption
    {
        ServiceSensors = 0, 
        ServiceDfu = 1
    }
}
