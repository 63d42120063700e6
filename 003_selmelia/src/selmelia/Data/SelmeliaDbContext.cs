/*
 * An Entity Framework Core context that exposes the application's tables as sets and stamps audit
 * times when changes are saved asynchronously. Before delegating to the base save, it gives every
 * added or modified entity one shared UTC timestamp.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using selmelia.Data.Entities;
using selmelia.Data.Entities.Bases;

namespace selmelia.Data
{
    public class SelmeliaDbContext : DbContext
    {
        public SelmeliaDbContext(DbContextOptions<SelmeliaDbContext> options) : base(options)
        {
        }

        public DbSet<Make> Makes { get; set; }
        public DbSet<Model> Models { get; set; }
        public DbSet<SensorConfig> SensorConfigs { get; set; }
        public DbSet<Sensor> Sensors { get; set; }
        public DbSet<SensorValue> SensorValues { get; set; }
        public DbSet<Vehicle> Vehicles { get; set; }
        public DbSet<Box> Boxes { get; set; }
        public DbSet<User> Users { get; set; }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            var modifiedSource = ChangeTracker.Entries().Where(x => x.State == EntityState.Added || x.State == EntityState.Modified);
            // One timestamp is taken before the loop, so all rows written in the same save get an
            // identical time.
            var modifiedTimestamp = DateTime.UtcNow;
            foreach (var entry in modifiedSource)
            {
                // The cast requires every added or modified entity to derive from BaseEntity; any
                // other tracked type makes the save throw InvalidCastException.
                var entity = (BaseEntity)entry.Entity;
                if (entry.State == EntityState.Added)
                {
                    entity.CreatedAt = modifiedTimestamp;
                    // A new row starts with UpdatedAt at DateTime.MinValue. It gets a real time
                    // only when a later save finds it modified.
                    entity.UpdatedAt = DateTime.MinValue;
                }
                else
                {
                    entity.UpdatedAt = modifiedTimestamp;
                }
            }

            return base.SaveChangesAsync(cancellationToken);
        }
    }
}
