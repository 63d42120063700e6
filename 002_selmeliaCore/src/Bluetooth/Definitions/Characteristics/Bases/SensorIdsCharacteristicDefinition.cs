using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.CharacteristicsConverter;
using selmelia.Core.Enums;
using selmelia.Core.Model.Sensor;
using selmelia.Data.Entities;
using SensorConfig = selmelia.Data.Entities.SensorConfig;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using selmelia.Contracts.Enums;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics.Bases
{
    /// <summary>
    /// Defines the sensor id characteristic.
    /// </summary>
    public abstract class SensorIdsCharacteristicDefinition : CharacteristicDefinition
    {
        /// <summary>
        /// Gets the characteristics converter.
        /// </summary>
        private readonly IIdCharacteristicsConverter _converter;

        public abstract IEnumerable<ISensor> GetAvailableSensors(ICharacteristic characteristic,
            IEnumerable<SensorConfig> sensorConfigs);

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorIdsCharacteristicDefinition"/> class.
        /// </summary>
        /// <param name="characteristicType">Type of the characteristic.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="manuel">Passed on to the base definition.</param>
        protected SensorIdsCharacteristicDefinition(BleCharacteristicOption characteristicType,
            Guid id, IIdCharacteristicsConverter converter, bool manuel) : base(characteristicType, id, manuel)
        {
            // One converter instance is kept per definition and its CharacteristicsContent is
            // reused across reads.
            _converter = converter;
        }

        /// <summary>
        /// Gets all available sensors.
        /// </summary>
        /// <param name="characteristic">The characteristic</param>
        /// <param name="sensorConfigs">Can filter available sensors.</param>
        /// <returns></returns>
        protected Dictionary<SensorTypeOption, IdSensor> GetAvailableIdSensorValues(ICharacteristic characteristic,
            IEnumerable<SensorConfig> sensorConfigs)
        {
            var bytes = characteristic.Value;

            var converter = _converter;

            // Reset first, because the shared converter keeps the flags from the previous read.
            converter.CharacteristicsContent.ForEach(s => s.IsAvailable = false);

            // check each 3-byte block for sensor ids
            for (int i = 0; i <= bytes.Length - 3; i += 3)
            {
                converter.CheckIds(i, 3, bytes, sensorConfigs);
            }

            var characteristicsContent = converter.CharacteristicsContent;
            // ToDictionary throws if two content entries share a SensorType.
            var result = characteristicsContent.Where(s => s.IsAvailable).ToDictionary(s => s.SensorType, s => s);

            return result;
        }
    }
}
