/*
 * Keeps the ambient scope under a key in the call context. The call context holds only an
 * identifier, and a weak table maps that identifier to the scope. A new scope always becomes
 * ambient. A joining scope reuses its parent's collection, so saving and disposing that collection
 * are left to the outermost scope. Dispose makes the parent ambient again if it is still alive;
 * otherwise it clears the slot.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace EntityFrameworkCore.DbContextScope
{
    /// <summary>
    /// A unit of work that becomes the ambient scope. A JoinExisting scope inside another uses the
    /// parent's DbContextCollection and does not save; only the outermost scope saves.
    /// </summary>
    public class DbContextScope : IDbContextScope
    {
        /// <summary>
        /// A new random suffix on each run keeps this slot key apart from other keys in the call
        /// context.
        /// </summary>
        private static readonly string AmbientDbContextScopeKey = "AmbientDbContextScope_" + Guid.NewGuid();
        /// <summary>
        /// Keyed by an identifier object, so the call context stores only that identifier and never
        /// the scope itself.
        /// </summary>
        private static readonly ConditionalWeakTable<InstanceIdentifier, DbContextScope> DbContextScopeInstances = new ConditionalWeakTable<InstanceIdentifier, DbContextScope>();

        private readonly InstanceIdentifier _instanceIdentifier = new InstanceIdentifier();
        private readonly DbContextScope _parentScope;
        private readonly DbContextCollection _dbContexts;
        private readonly bool _nested;
        private bool _disposed;

        public IDbContextCollection DbContexts => _dbContexts;

        public DbContextScope(DbContextScopeOption joiningOption, bool readOnly, System.Data.IsolationLevel? isolationLevel, IDbContextFactory dbContextFactory = null)
        {
            _parentScope = GetAmbientScope();
            // Joining needs a parent, JoinExisting and no isolation level; a scope that wants its
            // own transaction always gets a new collection.
            if (_parentScope != null && joiningOption == DbContextScopeOption.JoinExisting && !isolationLevel.HasValue)
            {
                _nested = true;
                _dbContexts = _parentScope._dbContexts;
            }
            else
            {
                _dbContexts = new DbContextCollection(readOnly, isolationLevel, dbContextFactory);
            }

            // Joined scopes become ambient too, so scopes created inside them find them as their
            // parent.
            SetAmbientScope(this);
        }

        public int SaveChanges() => SaveChangesAsync(CancellationToken.None).GetAwaiter().GetResult();

        public Task<int> SaveChangesAsync() => SaveChangesAsync(CancellationToken.None);

        public Task<int> SaveChangesAsync(CancellationToken cancelToken)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(DbContextScope));

            // The outermost scope saves the joined work.
            return _nested ? Task.FromResult(0) : _dbContexts.CommitAsync(cancelToken);
        }

        public void RefreshEntitiesInParentScope(IEnumerable entities) => RefreshEntitiesInParentScopeAsync(entities).GetAwaiter().GetResult();

        /// <summary>
        /// Reloads, in the parent scope's contexts, the tracked entities with the keys of the given ones.
        /// </summary>
        public async Task RefreshEntitiesInParentScopeAsync(IEnumerable entities)
        {
            // A joined scope shares its parent's contexts, so there is nothing to reload; with no
            // parent, nothing is reloaded either.
            if (entities == null || _parentScope == null || _nested)
                return;

            foreach (var parentContext in _parentScope._dbContexts.Contexts)
            {
                foreach (var entity in entities)
                {
                    // Entity types unknown to this context, or types without a primary key, are
                    // skipped.
                    var key = parentContext.Model.FindEntityType(entity.GetType())?.FindPrimaryKey();
                    if (key == null)
                        continue;

                    // The key values are read by reflection in key order; for example, an entity
                    // with Id 7 gives [7].
                    var keyValues = key.Properties.Select(p => p.PropertyInfo.GetValue(entity)).ToList();
                    var tracked = parentContext.ChangeTracker.Entries()
                        .FirstOrDefault(e => e.Metadata == key.DeclaringEntityType && key.Properties.Select(p => e.Property(p.Name).CurrentValue).SequenceEqual(keyValues));
                    if (tracked != null)
                        await tracked.ReloadAsync();
                }
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            // A joined scope does not own the shared collection; the outermost scope disposes it.
            if (!_nested)
                _dbContexts.Dispose();

            // The ambient slot changes only if this scope is still ambient, so disposing scopes
            // out of order leaves a newer ambient scope in place.
            if (GetAmbientScope() == this)
            {
                // A parent that is already disposed is not restored; the slot is cleared instead.
                if (_parentScope != null && !_parentScope._disposed)
                    SetAmbientScope(_parentScope);
                else
                    HideAmbientScope();
            }

            DbContextScopeInstances.Remove(_instanceIdentifier);
            _disposed = true;
        }

        internal static void SetAmbientScope(DbContextScope newAmbientScope)
        {
            CallContext.SetData(AmbientDbContextScopeKey, newAmbientScope._instanceIdentifier);
            DbContextScopeInstances.AddOrUpdate(newAmbientScope._instanceIdentifier, newAmbientScope);
        }

        internal static void HideAmbientScope()
        {
            CallContext.SetData(AmbientDbContextScopeKey, null);
        }

        internal static DbContextScope GetAmbientScope()
        {
            // Null when no identifier is stored or when its scope is no longer in the table.
            return CallContext.GetData(AmbientDbContextScopeKey) is InstanceIdentifier instanceIdentifier
                   && DbContextScopeInstances.TryGetValue(instanceIdentifier, out var ambientScope)
                ? ambientScope
                : null;
        }
    }
}
