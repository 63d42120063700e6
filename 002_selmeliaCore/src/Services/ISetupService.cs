/*
 * Runs setup and adds a default vehicle, returning its int id.
 */
using System.Threading.Tasks;

namespace selmelia.Core.Services
{
    public interface ISetupService
    {
        Task Setup();

        Task<int> AddDefaultVehicle();
    }
}
