/*
 * Keeps in-memory value caches for sensors, periodically writes their new values to the
 * SensorValues table, and trims that table to its newest 100,000 rows. Callers register caches
 * through CreateCache, which seeds the cache with the last four hours of stored values, or through
 * GetOrCreateEmptyCache. Both add to one shared bag. StartLogValuesAsync runs a background loop
 * that drains every cache into the database every two seconds and deletes old rows after every ten
 * writes. Initialize does one trim up front.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Data;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using Microsoft.EntityFrameworkCore;
using MvvmCross.Logging;

namespace selmelia.Core.Services
{
    /// <inheritdoc cref="ISensorValueService" />
    public class SensorValueService : ISensorValueService
    {
        private readonly IMvxLog _log;
        private readonly EntityFrameworkCore.DbContextScope.IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        /// <summary>
        /// Shared between the cache methods, which add entries on the caller's thread, and
        /// WriteNewValues, which enumerates them inside Task.Run. ConcurrentBag allows adding while
        /// another thread enumerates.
        /// </summary>
        private readonly ConcurrentBag<CacheEntry> _cacheEntries = new ConcurrentBag<CacheEntry>();

        public SensorValueService(
            IMvxLogProvider logProvider,
            EntityFrameworkCore.DbContextScope.IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository)
        {
            _log = logProvider.GetLogFor<SensorValueService>();
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
        }

        /// <inheritdoc />
        public async Task Initialize()
        {
            await DeleteOldValues();
        }

        /// <inheritdoc />
        public async void StartLogValuesAsync()
        {
            // Any exception from the endless LogValues loop lands here. After logging and the
            // short pause, the method calls itself to start a fresh loop, so logging resumes
            // instead of stopping for good.
            try
            {
                // Wrap it in a Task.Run in order to avoid blocking current thread
                await Task.Run(async () => await LogValues());
            }
            catch (Exception ex)
            {
                _log.Error($"Logging failed with error {ex}");
                _log.Trace(ex.StackTrace);

                // Delay 400 ms BEFORE waiting another 2s
                await Task
                      .Delay(400);

                StartLogValuesAsync();
            }
        }

        private async Task LogValues()
        {
            // Never exits on its own. One pass is ten writes two seconds apart, then one cleanup,
            // so the table is trimmed about every twenty seconds plus write time.
            while (true)
            {
                for (var i = 0; i < 10; i++)
                {
                    await Task
                          .Delay(TimeSpan.FromSeconds(2));

                    await WriteNewValues();
                }

                await DeleteOldValues();
            }
        }

        /// <inheritdoc />
        public async Task DeleteOldValues()
        {
            // ForceCreateNew gives the delete its own context and transaction, apart from any
            // ambient scope the caller holds.
            using (var scope = _scopeFactory.Create(EntityFrameworkCore.DbContextScope.DbContextScopeOption.ForceCreateNew))
            {
                var context = scope.DbContexts.Get<SelmeliaDbContext>();
                // Keeps the 100,000 rows with the highest Id and deletes every row below the
                // smallest of them. With Ids 1 to 150,000 the subquery yields 50,001, and Ids 1 to
                // 50,000 are removed. With 100,000 rows or fewer, nothing is deleted.
                var sql = @"
                    delete from SensorValues
                    where Id < (
	                    select min(Id)
	                    from (
		                    select Id 
		                    from SensorValues
		                    order by Id desc
		                    limit 100000
	                    )
                    )
                ";
                await context.Database
                             .ExecuteSqlRawAsync(sql);

                await scope.SaveChangesAsync();
                _log.Trace("Removed old values");
            }
        }

        private async Task WriteNewValues()
        {
            // Takes what each cache returns from GetNewValuesAndMarkAsRead and tags it with that
            // entry's sensor type and id. ToList runs this once, before the database scope opens.
            var newValues = _cacheEntries
                .SelectMany(ce => ce.Cache.GetNewValuesAndMarkAsRead()
                                    .Select(ve => CreateSensorValue(ce, ve)))
                .ToList();

            using (var scope = _scopeFactory.Create(EntityFrameworkCore.DbContextScope.DbContextScopeOption.ForceCreateNew))
            {
                var context = scope.DbContexts.Get<SelmeliaDbContext>();
                await context.SensorValues
                             .AddRangeAsync(newValues);

                await context.SaveChangesAsync();
            }

            _log.Trace($"Logged {newValues.Count}");
        }


        /// <inheritdoc />
        public async Task<RawValueCache> CreateCache(Sensor dataSensor, Func<SensorValue, IValueEntry> valueMapper)
        {
            using (_scopeFactory.CreateReadOnly())
            {
                // Checked before any query, so a null sensor never reaches the repository.
                if (dataSensor == null)
                {
                    throw new ArgumentNullException(nameof(dataSensor));
                }

                // Loads only values newer than four hours before the current UTC time.
                var values = await _vehicleDataRepository
                                   .ListSensorValuesBySensorAsync(dataSensor, DateTime.UtcNow.Add(TimeSpan.FromHours(4).Negate()));

                var cacheEntry = new CacheEntry
                {
                    SensorType = dataSensor.SensorType,
                    SensorId = dataSensor.SensorId,
                    Cache = RawValueCache.FromExisting(values.Select(valueMapper))
                };
                // Insert the min value in there
                cacheEntry.Cache.InsetAfterLastValue((int)dataSensor.SensorConfig.MinMeasurement);

                // Added without looking for an existing entry of the same sensor, so repeated
                // calls add further entries, and WriteNewValues drains each of them.
                _cacheEntries.Add(cacheEntry);
                return cacheEntry.Cache;
            }
        }

        /// <inheritdoc />
        public RawValueCache GetOrCreateEmptyCache(Sensor dataSensor)
        {
            if (dataSensor == null)
            {
                throw new ArgumentNullException(nameof(dataSensor));
            }

            // An entry matches on both type and id, so two sensors of the same type with a null
            // SensorId share one cache.
            var cacheEntry = _cacheEntries
                .FirstOrDefault(c => c.SensorType == dataSensor.SensorType &&
                                     c.SensorId == dataSensor.SensorId);

            if (cacheEntry == null)
            {
                cacheEntry = new CacheEntry
                {
                    SensorType = dataSensor.SensorType,
                    SensorId = dataSensor.SensorId,
                    Cache = RawValueCache.Empty()
                };
                _cacheEntries.Add(cacheEntry);
            }

            return cacheEntry.Cache;
        }

        private static SensorValue CreateSensorValue(CacheEntry cacheEntry, IValueEntry valueEntry)
        {
            return new SensorValue
            {
                SensorType = cacheEntry.SensorType,
                SensorId = cacheEntry.SensorId,
                RawValue = valueEntry.RawValue,
                RawValue2 = valueEntry.RawValue2,
                RawValue3 = valueEntry.RawValue3,
                Time = valueEntry.Time,
            };
        }

        /// <summary>
        /// Ties one cache to the sensor type and id that every SensorValue written from it carries.
        /// </summary>
        private class CacheEntry
        {
            public selmelia.Contracts.Enums.SensorTypeOption SensorType { get; set; }

            public int? SensorId { get; set; }

            public RawValueCache Cache { get; set; }
        }
    }
}
