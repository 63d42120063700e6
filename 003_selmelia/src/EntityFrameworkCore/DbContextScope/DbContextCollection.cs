/*
 * Holds the DbContexts of one scope, keyed by context type, and creates each one only on its first
 * Get. In read-only mode, automatic change detection is switched off on each new context. With an
 * isolation level, each new context starts a database transaction at once, and CommitAsync commits
 * it after saving that context. Dispose disposes the open transactions and then the contexts;
 * after that, Get throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace EntityFrameworkCore.DbContextScope
{
    /// <summary>
    /// One lazily created context per type for a scope; commit saves each and commits its transaction.
    /// </summary>
    public class DbContextCollection : IDbContextCollection
    {
        /// <summary>
        /// At most one context per type; a scope that joins its parent shares this collection, so
        /// both use the same instances.
        /// </summary>
        private readonly Dictionary<Type, DbContext> _initializedDbContexts = new Dictionary<Type, DbContext>();
        /// <summary>
        /// Only open transactions; an entry is removed once committed, so Dispose touches only
        /// uncommitted ones.
        /// </summary>
        private readonly Dictionary<DbContext, IDbContextTransaction> _transactions = new Dictionary<DbContext, IDbContextTransaction>();
        private readonly bool _readOnly;
        private readonly System.Data.IsolationLevel? _isolationLevel;
        private readonly IDbContextFactory _dbContextFactory;
        private bool _disposed;

        public DbContextCollection(bool readOnly, System.Data.IsolationLevel? isolationLevel, IDbContextFactory dbContextFactory)
        {
            _readOnly = readOnly;
            _isolationLevel = isolationLevel;
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Lets a child scope reload entities in its parent scope's contexts.
        /// </summary>
        internal IEnumerable<DbContext> Contexts => _initializedDbContexts.Values;

        public TDbContext Get<TDbContext>() where TDbContext : DbContext
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(DbContextCollection));

            if (!_initializedDbContexts.TryGetValue(typeof(TDbContext), out var dbContext))
            {
                dbContext = _dbContextFactory.CreateDbContext<TDbContext>();
                _initializedDbContexts.Add(typeof(TDbContext), dbContext);

                if (_readOnly)
                    dbContext.ChangeTracker.AutoDetectChangesEnabled = false;

                // The transaction starts as the context is created, so all work done through that
                // context is inside it.
                if (_isolationLevel.HasValue)
                    _transactions.Add(dbContext, dbContext.Database.BeginTransaction(_isolationLevel.Value));
            }

            return (TDbContext)dbContext;
        }

        public async Task<int> CommitAsync(CancellationToken cancelToken)
        {
            var changes = 0;
            // Contexts are saved one after another; if one fails, the ones saved before it stay
            // saved.
            foreach (var dbContext in _initializedDbContexts.Values)
            {
                // The single-argument overload is the one the contexts override (timestamps).
                changes += await dbContext.SaveChangesAsync(cancelToken);

                // Committing removes the transaction, so a second CommitAsync saves again but has
                // no transaction left to commit.
                if (_transactions.Remove(dbContext, out var transaction))
                {
                    await transaction.CommitAsync(cancelToken);
                    transaction.Dispose();
                }
            }

            // The total of the entries written by all contexts; for example, 2 and 3 give 5.
            return changes;
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            // Transactions not committed are rolled back by their disposal.
            foreach (var transaction in _transactions.Values)
                transaction.Dispose();
            foreach (var dbContext in _initializedDbContexts.Values)
                dbContext.Dispose();

            _transactions.Clear();
            _initializedDbContexts.Clear();
            // Set last, so a second Dispose returns at once.
            _disposed = true;
        }
    }
}
