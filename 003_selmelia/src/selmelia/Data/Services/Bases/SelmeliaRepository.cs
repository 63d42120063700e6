using EntityFrameworkCore.DbContextScope;

namespace selmelia.Data.Services.Bases
{
    /// <summary>
    /// Base of the repositories: works on the context of the ambient scope (null outside a scope).
    /// </summary>
    public abstract class SelmeliaRepository
    {
        private readonly IAmbientDbContextLocator _contextLocator;

        protected SelmeliaRepository(IAmbientDbContextLocator contextLocator)
        {
            _contextLocator = contextLocator;
        }

        protected SelmeliaDbContext DbContext => _contextLocator.Get<SelmeliaDbContext>();
    }
}
