/*
 * Numbers the Bluetooth characteristics: zero is the firmware-update characteristic and one to ten
 * are the numbered data characteristics.
 */
namespace selmelia.Core.Enums
{
    public enum BleCharacteristicOption
    {
        CharacteristicDfu = 0,
        Characteristic1 = 1,
        Characteristic2 = 2,
        Characteristic3 = 3,
        Characteristic4 = 4,
        Characteristic5 = 5,
        Characteristic6 = 6,
        Characteristic7 = 7,
        Characteristic8 = 8,
        Characteristic9 = 9,
        Characteristic10 = 10
    }
}
