/*
 * Treats the Users table as holding a single user, the first row returned. It can read that user,
 * create a default one on demand, or remove it. Every change is only tracked on the ambient
 * context and persists when that context is saved.
 */
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Data.Services.Bases;

namespace selmelia.Data.Services
{
    public class UserRepository : SelmeliaRepository, IUserRepository
    {
        /// <summary>
        /// Fresh default instance handed to the context when no user exists; every call that
        /// creates a user adds a new object.
        /// </summary>
        private static User DefaultUser => new User
        {
            Name = "",
            Email = null,
            ApiToken = null
        };

        public UserRepository(IAmbientDbContextLocator contextLocator) : base(contextLocator)
        {
        }

        public async Task<User> GetUserAsync()
        {
            return await DbContext.Users.FirstOrDefaultAsync();
        }

        public async Task<User> GetOrCreateUserAsync()
        {
            // The query has no ordering, so with several rows any one of them may be the user
            // returned.
            var user = await DbContext.Users.FirstOrDefaultAsync();
            if (user == null)
            {
                user = DefaultUser;
                // The created user is only tracked here and has no database row until the ambient
                // context is saved.
                await DbContext.Users.AddAsync(user);
            }
            return user;
        }

        public async Task RemoveUserAsync()
        {
            // If no user exists, nothing is removed and no error is raised.
            var user = await DbContext.Users.FirstOrDefaultAsync();
            if (user != null)
            {
                DbContext.Users.Remove(user);
            }
        }
    }
}
