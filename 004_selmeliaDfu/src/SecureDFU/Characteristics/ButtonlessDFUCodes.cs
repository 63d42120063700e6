// Buttonless DFU codes: the requests written to the buttonless characteristic and the device's replies.
namespace selmelia.Dfu.SecureDFU.Characteristics
{
    public enum ButtonlessDFUOpCode : byte
    {
        EnterBootloader = 0x01,
        SetName = 0x02,
        ResponseCode = 0x20
    }

    public enum ButtonlessDFUResultCode : byte
    {
        Success = 0x01,
        OpCodeNotSupported = 0x02,
        OperationFailed = 0x04
    }

    public enum ButtonlessDFURequestType
    {
        EnterBootloader,
        Set
    }
}
