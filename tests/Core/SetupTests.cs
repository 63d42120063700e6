using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Data.Entities;
using selmelia.Core.Contracts;
using selmelia.Data;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class SetupTests
    {
        [Fact]
        public async Task Setup_MigratesSeedsAndImportsMakes()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            await host.SetupAsync(); // a second start adds nothing twice

            using (CoreTestHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
            {
                var db = CoreTestHost.Resolve<IAmbientDbContextLocator>().Get<SelmeliaDbContext>();
                Assert.Equal(SensorConfig.InitialSensorConfigs.Length, await db.SensorConfigs.CountAsync());
                Assert.Equal(1, await db.Vehicles.CountAsync(v => v.IsDemoEntry));
            }
            var makes = await CoreTestHost.Resolve<IMakesService>().ListMakes();
            Assert.Contains(makes, m => m.Name == "Audi" && m.Models.Any(x => x.Name == "A4"));
            Assert.Equal(makes.Count, makes.Select(m => m.Name).Distinct().Count());
        }
    }
}
