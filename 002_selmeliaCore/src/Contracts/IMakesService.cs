/*
 * Lists stored vehicle makes and imports makes from a JSON file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using selmelia.Data.Entities;

namespace selmelia.Core.Contracts
{
    public interface IMakesService
    {
        Task<IList<Make>> ListMakes();
        Task ImportMakesFromJsonFile();
    }
}
