/*
 * Runs one asynchronous synchronization pass.
 */
using System.Threading.Tasks;

namespace selmelia.Core.Services
{
    public interface ISyncService
    {
        Task SyncAsync();
    }
}
