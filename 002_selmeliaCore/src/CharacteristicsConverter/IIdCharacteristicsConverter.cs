/*
 * Extends a converter to check sensor ids in a byte range of the input against stored
 * configurations, returning an int and exposing the parsed id sensors.
 */
using System.Collections.Generic;
using selmelia.Core.Model.Sensor;

namespace selmelia.Core.CharacteristicsConverter
{
    public interface IIdCharacteristicsConverter : ICharacteristicsConverter
    {
        int CheckIds(int startPosition, int length, byte[] input, IEnumerable<selmelia.Data.Entities.SensorConfig> sensorConfigs);
        List<IdSensor> CharacteristicsContent { get; }
    }
}
