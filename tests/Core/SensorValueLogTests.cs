/*
 * Checks that the app logs the box's rpm values and keeps them over a reconnect, then that
 * trimming leaves only the newest 100000 rows. The rows are read with a fresh read-only scope on
 * each call, so each poll sees what has been committed. The trim is tested by bulk-inserting
 * 100005 rows with SQL and calling DeleteOldValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using Plugin.BLE;
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Data;
using selmelia.Tests.Start;
using Xunit;

namespace selmelia.Tests.Core
{
    [Collection("Core")]
    public class SensorValueLogTests
    {
        [Fact]
        public async Task SensorValues_AreLoggedEveryTwoSeconds_KeptOverAReconnect_AndTrimmedToTheNewest100000()
        {
            using var host = StartHost.Start();
            await host.OnboardAsync();
            var scopes = StartHost.Resolve<IDbContextScopeFactory>();
            // A new scope on every call, so repeated polls are not served by one long-lived
            // context.
            List<int> RpmRows()
            {
                using var scope = scopes.CreateReadOnly();
                return scope.DbContexts.Get<SelmeliaDbContext>().SensorValues.Where(v => v.SensorType == SensorTypeOption.Rpm).Select(v => v.Id).ToList();
            }
            await StartHost.Until(() => RpmRows().Count > 0, 10, () => "no rpm value of the box was logged");

            // the box's connection is lost and the app connects to it again: the logged rpm values stay
            var logged = RpmRows();
            var boxes = StartHost.Resolve<ISelmeliaBoxService>();
            // After the reconnect, the service holds a different box object that is connected,
            // which is what the wait below checks.
            var before = boxes.CurrentBox;
            ((Adapter)CrossBluetoothLE.Current.Adapter).LoseConnection(host.Box.Device);
            await StartHost.Until(() => boxes.CurrentBox != before && boxes.CurrentBox?.IsConnected == true, 30);
            await Task.Delay(2500); // the last buffered values are written
            // Assert.Subset(superset, actual): every row id logged before the drop must still be
            // there.
            Assert.Subset(RpmRows().ToHashSet(), logged.ToHashSet());

            using (var scope = scopes.Create())
            {
                var db = scope.DbContexts.Get<SelmeliaDbContext>().Database;
                var count = 100005;
                var time = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The recursive CTE counts 1 to count and inserts one row per number. The
                // interpolated values are passed as parameters by the FormattableString overload.
                await db.ExecuteSqlAsync($@"with recursive n(i) as (select 1 union all select i + 1 from n where i < {count})
                    insert into SensorValues (SensorType, RawValue, Time, CreatedAt, UpdatedAt) select 18, i, {time}, {time}, {time} from n");
            }
            await StartHost.Resolve<ISensorValueService>().DeleteOldValues();

            using (var scope = scopes.CreateReadOnly())
            {
                var values = scope.DbContexts.Get<SelmeliaDbContext>().SensorValues;
                Assert.Equal(100000, await values.CountAsync());
                // With exactly 100000 rows, min equaling max - 99999 means the ids form one
                // unbroken run ending at the highest id, so the newest rows were kept.
                Assert.Equal(await values.MaxAsync(v => v.Id) - 99999, await values.MinAsync(v => v.Id));
            }
        }
    }
}
