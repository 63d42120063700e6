/*
 * Checks the ID for a characteristic whose content list holds a single entry, the tilt and
 * radiation sensors, using the same decode and range logic as Characteristic2Converter. CheckIds
 * copies up to three bytes at the given offset and returns NoId for 0xFFFFFF or when no ID range
 * is configured. Otherwise it records on the single IdSensor whether the ID lies within the
 * configured bounds.
 */
using selmelia.Core.Enums;
using selmelia.Core.Model.Bluetooth;
using selmelia.Core.Model.Config;
using selmelia.Core.Model.Sensor;
using selmelia.Data.Entities;
using SensorConfig = selmelia.Data.Entities.SensorConfig;
using System;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.CharacteristicsConverter
{
    public class Characteristic4Converter : IIdCharacteristicsConverter
    {
        private const int NoId = 23;

        public Characteristic4Converter()
        {
            // Here MpuAcceleration is listed before DosisRate, the reverse of the tilt entry in
            // Characteristic2Converter, so its SensorConfig range takes precedence when both
            // exist.
            CharacteristicsContent = new List<IdSensor>
            {
                //mpu tilt & radiation
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.MpuTilt,
                             0,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.MpuAcceleration,
                                 selmelia.Contracts.Enums.SensorTypeOption.DosisRate
                             })
            };
        }

        /// <summary>
        /// Single throws unless Config.Static holds exactly one Characteristic4 entry.
        /// </summary>
        public string CharacteristicUuid => Config.Static.Characteristics.Single(x => x.CharacteristicType == BleCharacteristicOption.Characteristic4).Id.ToString();

        public List<IdSensor> CharacteristicsContent { get; }

        /// <summary>
        /// Decodes and range-checks the ID the same way the slot converter does and stores the
        /// result on the IdSensor: the ID if it is in range, otherwise -1.
        /// </summary>
        public int CheckIds(int startPosition, int length, byte[] input, IEnumerable<SensorConfig> sensorConfigs)
        {
            var dataBytes = new byte[3];

            // Array.Copy throws if length is over 3 or if startPosition plus length runs past the
            // end of input.
            Array.Copy(input, startPosition, dataBytes, 0, length);

            if (BitConverter.IsLittleEndian) Array.Reverse(dataBytes);

            // With only one entry, any offset other than that entry's
            // StartPositionInCharacteristic returns -1.
            var characteristicSource = CharacteristicsContent.SingleOrDefault(x => x.StartPositionInCharacteristic == startPosition);

            if (characteristicSource == null) return -1;

            var selectedIdSensor = CharacteristicsContent.SingleOrDefault(x => x.StartPositionInCharacteristic == startPosition);

            if (selectedIdSensor == null) return -1;

            if (dataBytes[0] == 0xFF && dataBytes[1] == 0xFF && dataBytes[2] == 0xFF) return NoId;

            var sensors = sensorConfigs.ToList();

            var idMin = 0d;
            var idMax = 0d;
            // The ID bounds come from the first type in the list that has a SensorConfig; later
            // types are ignored once a match is found.
            foreach (var sensor in selectedIdSensor.Sensors)
            {
                var config = sensors.FirstOrDefault(x => x.SensorType == sensor);
                if (config != null)
                {
                    idMin = config.SensorIdMin;
                    idMax = config.SensorIdMax;
                    break;
                }
            }

            if (idMin == 0 && idMax == 0) return NoId;

            // On a little-endian host the bytes are read most significant first, so a slot holding
            // 00 00 64 decodes to 100.
            var value = (dataBytes[2] << 16) | (dataBytes[1] << 8) | dataBytes[0];
            if (value >= idMin && value <= idMax) selectedIdSensor.IsAvailable = true;
            else selectedIdSensor.IsAvailable = false;

            return selectedIdSensor.SensorId = selectedIdSensor.IsAvailable ? value : -1;
        }
    }
}
