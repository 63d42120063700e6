/*
 * Stores three named signal-strength values, declared out of numeric order.
 */
namespace selmelia.Core.Enums
{
    public enum RssiEnum
    {
        Autoconnect = 24,
        Disconnect = 23,
        Yellow = 80
    }
}
