using System;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.SelmeliaBox.Fake;
using selmelia.Data;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class SensorValueLogTests
    {
        [Fact]
        public async Task SensorValues_AreLoggedEveryTwoSeconds_AndTrimmedToTheNewest100000()
        {
            using var host = CoreTestHost.Start();
            await host.SetupAsync();
            var boxService = CoreTestHost.Resolve<ISelmeliaBoxService>();
            await boxService.InitializeWithDemoVehicle();
            var scopes = CoreTestHost.Resolve<IDbContextScopeFactory>();

            bool logged = false;
            for (var i = 0; i < 60 && !logged; i++)
            {
                await Task.Delay(100);
                using var scope = scopes.CreateReadOnly();
                logged = await scope.DbContexts.Get<SelmeliaDbContext>().SensorValues.AnyAsync(v => v.SensorType == SensorTypeOption.Rpm && v.RawValue == 425);
            }
            Assert.True(logged, "no demo rpm value (RPMDigital.json starts with 425) was logged");
            ((FakeSelmeliaBox)boxService.CurrentBoxOrDemoBox).StopSensorUpdates();
            await Task.Delay(2500); // the last buffered values are written

            using (var scope = scopes.Create())
            {
                var db = scope.DbContexts.Get<SelmeliaDbContext>().Database;
                var count = 100005;
                var time = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                await db.ExecuteSqlAsync($@"with recursive n(i) as (select 1 union all select i + 1 from n where i < {count})
                    insert into SensorValues (SensorType, RawValue, Time, CreatedAt, UpdatedAt) select 18, i, {time}, {time}, {time} from n");
            }
            await CoreTestHost.Resolve<ISensorValueService>().DeleteOldValues();

            using (var scope = scopes.CreateReadOnly())
            {
                var values = scope.DbContexts.Get<SelmeliaDbContext>().SensorValues;
                Assert.Equal(100000, await values.CountAsync());
                Assert.Equal(await values.MaxAsync(v => v.Id) - 99999, await values.MinAsync(v => v.Id));
            }
        }
    }
}
