// Delegates between the DFU service, its executors and peripherals, and the app's DFU screen.
using System.Threading.Tasks;
using selmelia.Dfu.Types;

namespace selmelia.Dfu.Interfaces
{
    /// <summary>
    /// Gets each DFUState change and each error of a run; error is nullable, so a message may
    /// arrive without a DFUError code.
    /// </summary>
    public interface IDFUServiceDelegate
    {
        void DfuStateDidChange(DFUState toState);
        void DfuError(DFUError? error, string message);
    }

    public interface IDFUProgressDelegate
    {
        /// <summary>
        /// Three ints, forPart, outOf and progress, plus two speeds in bytes per second: the
        /// current one and the average.
        /// </summary>
        void DfuProgressDidChange(int forPart, int outOf, int progress, double currentSpeedBytesPerSecond, double avgSpeedBytesPerSecond);
    }

    /// <summary>
    /// Pause returns its bool at once, but Resume and Abort return Task&lt;bool&gt;, so callers
    /// must await them to learn the outcome.
    /// </summary>
    public interface IBaseExecutorAPI
    {
        void Start();
        bool Pause();
        Task<bool> Resume();
        Task<bool> Abort();
    }

    public interface IBasePeripheralDelegate
    {
        void PeripheralDidFailToConnect();
        void PeripheralDidDisconnect();
        void PeripheralDidDisconnectAfterAborting();
        void Error(DFUError? error, string message);
    }

    public interface IDFUPeripheralDelegate : IBasePeripheralDelegate
    {
        void PeripheralDidBecomeReady();
        /// <summary>
        /// The one peripheral callback with a result: the delegate's bool is handed back to whoever
        /// reports the disconnect after a firmware part.
        /// </summary>
        bool PeripheralDidDisconnectAfterFirmwarePartSent();
    }

    public interface ISecureDFUPeripheralDelegate : IDFUPeripheralDelegate
    {
        void PeripheralDidEnableControlPoint();
        void PeripheralDidSendCommandObjectInfo(uint maxLen, uint offset, uint crc);
        void PeripheralDidCreateCommandObject();
        void PeripheralDidSetPRNValue();
        void PeripheralDidReceiveInitPacket();
        void PeripheralDidSendChecksum(uint offset, uint crc);
        void PeripheralDidExecuteObject();
        void PeripheralDidSendDataObjectInfo(uint maxLen, uint offset, uint crc);
        void PeripheralDidCreateDataObject();
        void PeripheralDidReceiveObject();
    }
}
