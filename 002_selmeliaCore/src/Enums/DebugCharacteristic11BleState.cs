/*
 * Maps status codes from a debug characteristic to names; the values match the standard Bluetooth
 * HCI error codes they are named after, with Unknown at -1 for anything else.
 */
using System.ComponentModel;

namespace selmelia.Core.Enums
{
    /// <summary>
    /// The DefaultValue attribute is metadata only; default(DebugCharacteristic11BleState) is still
    /// zero, which is Success.
    /// </summary>
    [DefaultValue(DebugCharacteristic11BleState.Unknown)]
    public enum DebugCharacteristic11BleState
    {
        Unknown =  -1,
        Success =  0x00,
        UnknownBleCommand =  0x01,
        UnknownConnectionIdentifier =  0x02,
        AuthenticationFailure =  0x05,
        PinOrKeyMissing =  0x06,
        MemoryCapacityExceeded =  0x07,
        ConnectionTimeout =  0x08,
        CommandDisallowed =  0x0C,
        InvalidBleCommandParameters =  0x12,
        RemoteUserTerminatedConnection =  0x13,
        RemoteDeviceTerminatedConnectionDueToLowResources =  0x14,
        RemoteDeviceTerminatedConnectionDueToPowerOff =  0x15,
        LocalHostTerminatedConnection = 0x16,
    }
}
