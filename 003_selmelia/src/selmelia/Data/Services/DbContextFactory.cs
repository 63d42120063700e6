/*
 * Creates SQLite-backed SelmeliaDbContext instances for the DbContextScope library, reading the
 * database file path from the injected store each time a context is requested.
 */
using System;
using selmelia.Data.Contracts;
using Microsoft.EntityFrameworkCore;

namespace selmelia.Data.Services
{
  public class DbContextFactory : EntityFrameworkCore.DbContextScope.IDbContextFactory
  {
    private readonly IStore _store;

    public DbContextFactory(IStore store)
    {
      _store = store;
    }

    public TDbContext CreateDbContext<TDbContext>() where TDbContext : DbContext
    {
      // Exact type match, so even a subclass of SelmeliaDbContext is rejected with an exception.
      if (typeof(TDbContext) != typeof(SelmeliaDbContext))
      {
        throw new NotImplementedException();
      }

      // The path is read on every call, so a changed DatabasePath affects only contexts created
      // afterwards.
      var options = new DbContextOptionsBuilder<SelmeliaDbContext>().UseSqlite($"Filename={_store.DatabasePath}").Options;

      var dbContext = new SelmeliaDbContext(options);

      // The earlier exact-type check guarantees this cast yields a non-null context.
      return dbContext as TDbContext;
    }
  }
}
