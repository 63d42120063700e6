/*
 * Declares one generic method that produces a DbContext of the caller's chosen type.
 */
using Microsoft.EntityFrameworkCore;

namespace EntityFrameworkCore.DbContextScope
{
    public interface IDbContextFactory
    {
        TDbContext CreateDbContext<TDbContext>() where TDbContext : DbContext;
    }
}
