// What an executor asks of the peripheral it drives.
using System.Threading.Tasks;

namespace selmelia.Dfu.Devices
{
    public interface IBaseDFUPeripheralApi
    {
        void Start();
        bool Pause();
        Task<bool> Resume();
        Task<bool> Abort();
        void Destroy();
        void ResetDevice();
        void Disconnect();
    }
}
