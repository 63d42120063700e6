/*
 * Declares asynchronous reading, get-or-create and removal of a User; none of these methods takes
 * an identifier.
 */
namespace selmelia.Data.Contracts
{
    using selmelia.Data.Entities;
    using System.Threading.Tasks;

    public interface IUserRepository
    {
        Task<User> GetUserAsync();
        Task<User> GetOrCreateUserAsync();
        Task RemoveUserAsync();
    }
}
