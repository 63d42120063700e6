/*
 * Tests how VehicleDataRepository lists and removes sensor values: newest first since a given
 * time, removed before a date across all types, and removed for one type. Four oil temperature
 * values two seconds apart and one voltage value are stored first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Contracts.Enums;
using selmelia.Data;
using selmelia.Data.Entities;
using selmelia.Data.Services;
using Xunit;

namespace selmelia.Tests.Data
{
    public class SensorValueTests
    {
        [Fact]
        public async Task SensorValues_AreListedNewestFirstAndRemovedByDateAndType()
        {
            using var db = await TestDatabase.CreateAsync();
            var repository = new VehicleDataRepository(db.Locator);
            // The values are stored as OilTemperature, yet listing and removing for this
            // OilTemperature1 sensor find them.
            var sensor = new Sensor { SensorId = 5, SensorType = SensorTypeOption.OilTemperature1 };
            var start = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);

            using (var scope = db.ScopeFactory.Create())
            {
                var context = scope.DbContexts.Get<SelmeliaDbContext>();
                for (var i = 0; i < 4; i++)
                    await context.SensorValues.AddAsync(new SensorValue { SensorId = 5, SensorType = SensorTypeOption.OilTemperature, RawValue = i, Time = start.AddSeconds(2 * i) });
                await context.SensorValues.AddAsync(new SensorValue { SensorType = SensorTypeOption.Voltage, RawValue = 9, Time = start });
                await scope.SaveChangesAsync();
            }

            using (db.ScopeFactory.Create())
            {
                // The row at exactly 2 seconds (raw 1) is left out, so only rows after the given
                // time are listed, newest first: 3, 2.
                var since = await repository.ListSensorValuesBySensorAsync(sensor, start.AddSeconds(2));
                Assert.Equal(new[] { 3, 2 }, since.Select(v => v.RawValue));

                // Rows before 4 seconds are removed whatever their type: raw 0, raw 1 and the
                // voltage row, 3 in all; the row at 4 seconds stays.
                Assert.Equal(3, await repository.RemoveSensorValues(start.AddSeconds(4)));
                Assert.Equal(new[] { 3, 2 }, (await repository.ListSensorValuesBySensorAsync(sensor)).Select(v => v.RawValue));

                await repository.RemoveAllSensorValues(SensorTypeOption.OilTemperature1);
                Assert.Empty(await repository.ListSensorValuesBySensorAsync(sensor));
            }
        }
    }
}
