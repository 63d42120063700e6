/*
 * Keeps track of an ambient DbContextScope for the current async flow and offers helpers around
 * it. CallContext stores named values in AsyncLocal slots, so each async execution flow sees its
 * own value under a given name. AmbientContextSuppressor saves the current ambient scope, hides
 * it, and sets it back when disposed. AmbientDbContextLocator reads the ambient scope to return a
 * DbContext of the requested type. DbContextReadOnlyScope wraps a DbContextScope built with
 * readOnly set to true and passes DbContexts and Dispose through to it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace EntityFrameworkCore.DbContextScope
{
    internal static class CallContext
    {
        /// <summary>
        /// Shared by all threads: each name maps to one AsyncLocal slot, and the value inside that
        /// slot differs per async flow.
        /// </summary>
        private static ConcurrentDictionary<string, AsyncLocal<object>> state = new ConcurrentDictionary<string, AsyncLocal<object>>();

        /// <summary>
        /// GetOrAdd creates the slot the first time a name is used; later calls only replace the
        /// value for the current flow.
        /// </summary>
        public static void SetData(string name, object data) =>
            state.GetOrAdd(name, _ => new AsyncLocal<object>()).Value = data;

        /// <summary>
        /// A name that was never set returns null without creating a slot.
        /// </summary>
        public static object GetData(string name) =>
            state.TryGetValue(name, out AsyncLocal<object> data) ? data.Value : null;
    }


    public class AmbientContextSuppressor : IDisposable
    {
        private DbContextScope _savedScope;
        private bool _disposed;

        /// <summary>
        /// The scope must be captured before it is hidden; in the other order the saved scope would
        /// be null and Dispose would restore nothing.
        /// </summary>
        public AmbientContextSuppressor()
        {
            // Suppress the ambient context by making it null and create a new scope
            _savedScope = DbContextScope.GetAmbientScope();
            DbContextScope.HideAmbientScope();
        }

        public void Dispose()
        {
            // A second Dispose returns here, so the saved scope is restored at most once.
            if (_disposed)
                return;

            // Restore the ambient context that was in place when we created
            // this AmbientContextSuppressor.
            if (_savedScope != null)
            {
                // The saved reference is cleared afterwards so it is not held after restoring.
                DbContextScope.SetAmbientScope(_savedScope);
                _savedScope = null;
            }

            _disposed = true;
        }
    }

    public class AmbientDbContextLocator : IAmbientDbContextLocator
    {
        public TDbContext Get<TDbContext>() where TDbContext : Microsoft.EntityFrameworkCore.DbContext
        {
            // Find the ambient scope to get our hands on the ambient collection (if any)
            var ambientScope = DbContextScope.GetAmbientScope();
            // With no ambient scope the caller gets null instead of an exception.
            if (ambientScope == null)
            {
                return null;
            }

            // Request the DbContext instance of the specified type.
            return ambientScope.DbContexts.Get<TDbContext>();
        }
    }

    public class DbContextReadOnlyScope : IDbContextReadOnlyScope
    {
        private readonly DbContextScope _internalScope;

        public IDbContextCollection DbContexts => _internalScope.DbContexts;

        /// <summary>
        /// With no arguments the scope joins an existing ambient scope and sets no isolation level.
        /// </summary>
        public DbContextReadOnlyScope(IDbContextFactory dbContextFactory = null)
            : this(DbContextScopeOption.JoinExisting, isolationLevel: null, dbContextFactory: dbContextFactory)
        {
        }

        /// <summary>
        /// Giving an isolation level always forces a new scope rather than joining one.
        /// </summary>
        public DbContextReadOnlyScope(System.Data.IsolationLevel isolationLevel, IDbContextFactory dbContextFactory = null)
            : this(DbContextScopeOption.ForceCreateNew, isolationLevel, dbContextFactory)
        {
        }

        public DbContextReadOnlyScope(DbContextScopeOption joiningOption, System.Data.IsolationLevel? isolationLevel, IDbContextFactory dbContextFactory = null)
        {
            _internalScope = new DbContextScope(joiningOption, readOnly: true, isolationLevel: isolationLevel, dbContextFactory: dbContextFactory);
        }

        public void Dispose()
        {
            _internalScope.Dispose();
        }
    }
}
