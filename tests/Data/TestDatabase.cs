using System;
using System.IO;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Data;
using selmelia.Data.Contracts;
using selmelia.Data.Services;

namespace selmelia.Tests.Data
{
    /// <summary>
    /// A temp SQLite file migrated as SetupService does, with the data classes joined as App does.
    /// </summary>
    public sealed class TestDatabase : IStore, IDisposable
    {
        /// <summary>
        /// A new GUID in each file name keeps the databases of separate tests apart.
        /// </summary>
        public string DatabasePath { get; } = Path.Combine(Path.GetTempPath(), $"selmelia-test-{Guid.NewGuid():N}.db");
        public IDbContextScopeFactory ScopeFactory { get; }
        public IAmbientDbContextLocator Locator { get; } = new AmbientDbContextLocator();

        private TestDatabase()
        {
            // The context factory is handed this instance as its IStore.
            ScopeFactory = new DbContextScopeFactory(new DbContextFactory(this));
        }

        public static async Task<TestDatabase> CreateAsync()
        {
            var db = new TestDatabase();
            using (var scope = db.ScopeFactory.Create())
            {
                // Migrating inside a scope builds the schema before any test uses the database.
                await scope.DbContexts.Get<SelmeliaDbContext>().Database.MigrateAsync();
            }
            return db;
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the file open; clearing the pools first lets
            // File.Delete remove it.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(DatabasePath);
        }
    }
}
