// Secure DFU control point codes (op codes, result codes, extended errors) and the request kinds sent.
namespace selmelia.Dfu.SecureDFU.Models
{
    /// <summary>
    /// Request op codes run 0x01 to 0x06 with no 0x05 member; ResponseCode (0x60) stands apart from
    /// them.
    /// </summary>
    public enum SecureDFUOpCode : byte
    {
        CreateObject = 0x01,
        SetPRNValue = 0x02,
        CalculateChecksum = 0x03,
        Execute = 0x04,
        ReadObjectInfo = 0x06,
        ResponseCode = 0x60
    }

    /// <summary>
    /// No 0x09 member, so that byte casts to an unnamed value; DFUError's RemoteSecureDFU members
    /// equal these plus 10, e.g. InvalidObject 0x05 gives 15 and ExtendedError 0x0B gives 21.
    /// </summary>
    public enum SecureDFUResultCode : byte
    {
        InvalidCode = 0x00,
        Success = 0x01,
        OpCodeNotSupported = 0x02,
        InvalidParameter = 0x03,
        InsufficientResources = 0x04,
        InvalidObject = 0x05,
        SignatureMismatch = 0x06,
        UnsupportedType = 0x07,
        OperationNotPermitted = 0x08,
        OperationFailed = 0x0A,
        ExtendedError = 0x0B
    }

    /// <summary>
    /// Same bytes, other meanings: 0x0B is WrongSignatureType here but ExtendedError in
    /// SecureDFUResultCode, so read each byte with its own enum.
    /// </summary>
    public enum SecureDFUExtendedErrorCode : byte
    {
        NoError = 0x00,
        InvalidErrorCode = 0x01,
        WrongCommandFormat = 0x02,
        UnknownCommand = 0x03,
        InitCommandInvalid = 0x04,
        FwVersionFailure = 0x05,
        HwVersionFailure = 0x06,
        SdVersionFailure = 0x07,
        SignatureMissing = 0x08,
        WrongHashType = 0x09,
        HashFailed = 0x0A,
        WrongSignatureType = 0x0B,
        VerificationFailed = 0x0C,
        InsufficientSpace = 0x0D
    }

    /// <summary>
    /// Plain ordinals, 0 for CreateCommandObject through 6 for ExecuteCommand, not op code bytes,
    /// so don't cast them to SecureDFUOpCode.
    /// </summary>
    public enum SecureDFURequestType
    {
        CreateCommandObject,
        CreateDataObject,
        ReadCommandObjectInfo,
        ReadDataObjectInfo,
        SetPacketReceiptNotification,
        CalculateChecksumCommand,
        ExecuteCommand
    }
}
