/*
 * Logs the user out and handles an unauthenticated state.
 */
using System.Threading.Tasks;

namespace selmelia.Core.Services
{
    public interface IAccountService
    {
        Task Logout();

        Task HandleUnauthenticated();
    }
}
