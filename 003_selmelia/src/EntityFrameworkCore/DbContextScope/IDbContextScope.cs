/*
 * Declares a disposable scope that exposes its DbContext collection and saves changes. Saves run
 * synchronously or asynchronously, with an optional cancellation token, and each returns an int.
 * The scope also refreshes given entities in a parent scope.
 */
namespace EntityFrameworkCore.DbContextScope
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDbContextScope : IDisposable
    {
        int SaveChanges();
        Task<int> SaveChangesAsync();
        Task<int> SaveChangesAsync(CancellationToken cancelToken);
        void RefreshEntitiesInParentScope(IEnumerable entities);
        Task RefreshEntitiesInParentScopeAsync(IEnumerable entities);

        IDbContextCollection DbContexts { get; }
    }
}
