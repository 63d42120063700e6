// DFU callbacks, states and errors. DFUError numbers follow the device codes: the code adds 10 to a Secure DFU
// status, 30 to a buttonless status and 9000 to an experimental buttonless status.
namespace selmelia.Dfu.Types
{
    public delegate void Callback();

    public delegate void ErrorCallback(DFUError error, string message);

    /// <summary>
    /// bytesReceived is nullable, so a callback may carry no count.
    /// </summary>
    public delegate void ProgressCallback(uint? bytesReceived);

    /// <summary>
    /// Enabling and EnablingDfuMode are one value, as are Failed and Error, so a switch may list
    /// only one of each pair (two case labels with one value won't compile), and ToString may give
    /// either name.
    /// </summary>
    public enum DFUState
    {
        Connecting,
        Starting,
        Enabling,
        EnablingDfuMode = Enabling,
        /// <summary>
        /// Aliases take no new number: Uploading is 3, Disconnecting 4, and so on up to Failed and
        /// Error at 7.
        /// </summary>
        Uploading,
        Disconnecting,
        Completed,
        Aborted,
        Failed,
        Error = Failed
    }

    /// <summary>
    /// Secure DFU statuses with no member here, InvalidCode 0x00 and Success 0x01, would come to 10
    /// and 11 after adding 10, which are unnamed DFUError values.
    /// </summary>
    public enum DFUError
    {
        RemoteSecureDFUOpCodeNotSupported = 12,
        RemoteSecureDFUInvalidParameter = 13,
        RemoteSecureDFUInsufficientResources = 14,
        RemoteSecureDFUInvalidObject = 15,
        RemoteSecureDFUSignatureMismatch = 16,
        RemoteSecureDFUUnsupportedType = 17,
        RemoteSecureDFUOperationNotPermitted = 18,
        RemoteSecureDFUOperationFailed = 20,
        RemoteSecureDFUExtendedError = 21,

        RemoteButtonlessDFUOpCodeNotSupported = 32,
        RemoteButtonlessDFUOperationFailed = 34,

        RemoteExperimentalButtonlessDFUOpCodeNotSupported = 9002,
        RemoteExperimentalButtonlessDFUOperationFailed = 9004,

        FileNotSpecified = 101,
        FileInvalid = 102,
        ExtendedInitPacketRequired = 103,

        FailedToConnect = 201,
        DeviceDisconnected = 202,

        DeviceNotSupported = 302,
        EnablingControlPointFailed = 304,
        WritingCharacteristicFailed = 305,
        UnsupportedResponse = 307,
        BytesLost = 308,
        CrcError = 309
    }
}
