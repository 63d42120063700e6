/*
 * Tests VehicleDataRepository on a migrated temp database. The first test shows that saving in a
 * nested DbContextScope writes nothing until the outermost scope saves, then reads the vehicle
 * back with its box, sensor and sensor config, and checks the seeded demo vehicle and configs. The
 * second test shows that removing a vehicle with an ApiId only marks it deleted, while a local
 * vehicle is removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Data.Entities;
using selmelia.Data.Services;
using Xunit;

namespace selmelia.Tests.Data
{
    public class ScopeAndVehicleTests
    {
        [Fact]
        public async Task VehicleWithSensorsAndBox_SavedByOutermostScope_ReadBackInAnother()
        {
            using var db = await TestDatabase.CreateAsync();
            var repository = new VehicleDataRepository(db.Locator);

            using (var setup = db.ScopeFactory.Create())
            {
                // Seeding must be saved through the scope; the sensor config, demo vehicle and
                // config count checked below come from it.
                await repository.InitDataIfNeeded();
                await setup.SaveChangesAsync();
            }

            using (var outer = db.ScopeFactory.Create())
            {
                using (var nested = db.ScopeFactory.Create())
                {
                    // Sensors starts as an empty list so AddSensorAsync has a collection to add
                    // to.
                    var vehicle = new Vehicle { Name = "Bike", Stroke = StrokeOption.Two, Sensors = new List<Sensor>(),
                        LastBox = new Box { SerialNumber = "123-45678", MacAddress = "ffffffffffff" } };
                    await repository.AddVehicleAsync(vehicle);
                    var config = await repository.GetSensorConfigBySensorTypeAsync(SensorTypeOption.Rpm);
                    await repository.AddSensorAsync(vehicle, new Sensor { SensorId = 262145, SensorType = config.SensorType, CautionMax = 5000 }, config);
                    // This scope joined the outer one's context, so this save writes nothing yet.
                    await nested.SaveChangesAsync();
                }

                // ForceCreateNew opens a separate context that sees only committed rows, so an
                // empty list proves the nested save did not write.
                using (db.ScopeFactory.CreateReadOnly(DbContextScopeOption.ForceCreateNew))
                    Assert.Empty(await repository.ListVehiclesAsync());

                await outer.SaveChangesAsync();
            }

            using (db.ScopeFactory.CreateReadOnly())
            {
                var saved = Assert.Single(await repository.ListVehiclesAsync());
                var read = await repository.GetVehicleAsync(saved.Id);
                Assert.Equal("123-45678", read.LastBox.SerialNumber);
                Assert.Equal(StrokeOption.Two, read.Stroke);
                var sensor = Assert.Single(read.Sensors);
                Assert.Equal(SensorTypeOption.RPM, sensor.SensorType);
                // The sensor's max value comes from the seeded config, since the new Sensor sets
                // only CautionMax.
                Assert.Equal(15000, sensor.SensorConfig.MaxValue);
                // CreatedAt is filled in on save, as the new Sensor did not set it.
                Assert.NotEqual(default, sensor.CreatedAt);
                Assert.Equal(sensor.SensorKey, new selmelia.Contracts.Models.SensorKey(SensorTypeOption.Rpm, 262145));
                // The default listing hides the seeded demo vehicle; includeDemoEntries brings it
                // back.
                Assert.Single(await repository.ListVehiclesAsync(includeDemoEntries: true), v => v.IsDemoEntry);
                Assert.Equal(SensorConfig.InitialSensorConfigs.Length, (await repository.ListSensorConfigsAsync()).Count);
            }
        }

        [Fact]
        public async Task RemoveVehicle_SyncedVehicleIsOnlyMarkedDeleted()
        {
            using var db = await TestDatabase.CreateAsync();
            var repository = new VehicleDataRepository(db.Locator);
            using (var scope = db.ScopeFactory.Create())
            {
                // The ApiId marks this vehicle as synced; the second vehicle has none.
                await repository.AddVehicleAsync(new Vehicle { Name = "Synced", ApiId = 7 });
                await repository.AddVehicleAsync(new Vehicle { Name = "Local" });
                await scope.SaveChangesAsync();
            }

            using (var scope = db.ScopeFactory.Create())
            {
                foreach (var vehicle in await repository.ListVehiclesAsync())
                    repository.RemoveVehicle(vehicle);
                await scope.SaveChangesAsync();
            }

            using (db.ScopeFactory.CreateReadOnly())
            {
                // The plain listing leaves out deleted vehicles, while the listing with relations
                // still returns the synced one carrying DeletedAt; the local one is gone from
                // both.
                Assert.Empty(await repository.ListVehiclesAsync());
                var kept = Assert.Single(await repository.ListVehiclesWithRelationsAsync());
                Assert.Equal("Synced", kept.Name);
                Assert.NotNull(kept.DeletedAt);
            }
        }
    }
}
