/*
 * Initializes value storage, starts value logging and deletes old values, and builds per-sensor
 * caches either from stored values through a mapper or empty.
 */
using System;
using System.Threading.Tasks;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Data.Entities;

namespace selmelia.Core.Contracts
{
    public interface ISensorValueService
    {
        Task Initialize();
        void StartLogValuesAsync();
        Task DeleteOldValues();
        Task<RawValueCache> CreateCache(Sensor dataSensor, Func<SensorValue, IValueEntry> valueMapper);
        RawValueCache GetOrCreateEmptyCache(Sensor dataSensor);
    }
}
