/*
 * Declares a disposable holder that hands out DbContext instances by their type.
 */
namespace EntityFrameworkCore.DbContextScope
{
    using Microsoft.EntityFrameworkCore;
    using System;

    public interface IDbContextCollection : IDisposable
    {
        TDbContext Get<TDbContext>() where TDbContext : DbContext;
    }
}
