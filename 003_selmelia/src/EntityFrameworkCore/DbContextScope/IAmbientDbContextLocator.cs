/*
 * Declares a single generic lookup that returns a DbContext of the requested type.
 */
namespace EntityFrameworkCore.DbContextScope
{
    using Microsoft.EntityFrameworkCore;

    public interface IAmbientDbContextLocator
    {
        TDbContext Get<TDbContext>() where TDbContext : DbContext;
    }
}
