/*
 * Picks a vehicle id for a box serial number and its sensor ids, as a nullable int.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace selmelia.Core.Contracts
{
    public interface IVehicleService
    {
        Task<int?> SelectVehicle(string serialNumber, IList<int> sensorIds, bool allowUserInput = true);
        Task<bool> PrepareVehicleForSelectionByUser(int vehicleId);
    }
}
