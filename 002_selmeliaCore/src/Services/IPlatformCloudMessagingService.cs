/*
 * Gets the platform push registration token asynchronously.
 */
using System.Threading.Tasks;

namespace selmelia.Core.Services
{
    public interface IPlatformCloudMessagingService
    {
        Task<string> GetRegistrationToken();
    }
}
