/*
 * Declares asynchronous access to Make entities: listing all of them and adding one.
 */
namespace selmelia.Data.Contracts
{
    using selmelia.Data.Entities;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IMakeRepository
    {
        Task<IList<Make>> ListAsync();
        Task AddAsync(Make make);
    }
}
