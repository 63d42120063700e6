/*
 * Registers and unregisters the push token and starts checking active alarms.
 */
using System.Threading.Tasks;

namespace selmelia.Core.Services
{
    public interface IGtaService
    {
        Task UpdateRegistrationToken();

        Task UnregisterRegistrationToken();

        void StartCheckActiveAlarms();
    }
}
