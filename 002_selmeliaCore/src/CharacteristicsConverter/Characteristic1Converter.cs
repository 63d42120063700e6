/*
 * Reads sensor availability, and for some slots a sensor ID, out of the raw bytes of a BLE
 * configuration characteristic. The constructor fills CharacteristicsContent with one IdSensor per
 * slot. CheckIds is then called with a slot's start position and byte length and updates the
 * matching entry in place. So the list keeps state across calls, and CharacteristicUuid looks up
 * this converter's characteristic ID in the static configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Model.Config;
using selmelia.Core.Model.Sensor;
using selmelia.Data.Entities;
using SensorConfig = selmelia.Data.Entities.SensorConfig;

namespace selmelia.Core.CharacteristicsConverter
{
    /// <summary>
    /// Converter for Ble-Sensor Config Characteristic
    /// </summary>
    public class Characteristic1Converter : IIdCharacteristicsConverter, ICharacteristicsConverter
    {
        #region Constructor
        public Characteristic1Converter()
        {
            // CheckIds finds entries by StartPositionInCharacteristic. A position with no entry
            // yields -1, and two entries sharing a position would make SingleOrDefault throw.
            CharacteristicsContent = new List<IdSensor>()
            {
                new IdSensor(SensorTypeOption.I1, 0, new List<SensorTypeOption>(){SensorTypeOption.I1}),
                new IdSensor(SensorTypeOption.AngularVelocity, 3, new List<SensorTypeOption>(){SensorTypeOption.AngularVelocity}),
            };
        }

        #endregion

        #region Public Properties

        public List<IdSensor> CharacteristicsContent { get; }
        /// <summary>
        /// Single throws unless the static configuration holds exactly one Characteristic1 entry.
        /// </summary>
        public string CharacteristicUuid => Config.Static.Characteristics.Single(x => x.CharacteristicType == BleCharacteristicOption.Characteristic1).Id.ToString();

        /// <summary>
        /// Returns the decoded ID for a 3-byte slot and 1 for an available 1-byte slot. It returns
        /// -1 when the slot is unknown, reads as all 0xff, or has any other length.
        /// </summary>
        public int CheckIds(int startPosition, int length, byte[] input, IEnumerable<SensorConfig> sensorConfigs)
        {
            byte[] dataBytes = new byte[length];

            // On little-endian hosts the caller's array itself is reversed in place before
            // copying, so startPosition counts in the reversed order.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(input);

            // startPosition plus length must lie within input, otherwise Array.Copy throws before
            // any lookup.
            Array.Copy(input, startPosition, dataBytes, 0, length);

            var found = CharacteristicsContent.SingleOrDefault(x => x.StartPositionInCharacteristic == startPosition);

            if (found == null)
                return -1;

            var idSensor = CharacteristicsContent.SingleOrDefault(x => x.StartPositionInCharacteristic == startPosition);
            if (idSensor == null) return -1;

            if (length == 3)
            {
                // The AND of the three bytes equals 0xff only when each byte is 0xff, which is
                // treated as an empty slot.
                if ((dataBytes[0] & dataBytes[1] & dataBytes[2]) == 0xff)
                    return -1;

                idSensor.IsAvailable = true;
                // Bytes are combined with dataBytes[0] lowest: 0x01, 0x02, 0x03 gives 0x030201 =
                // 197121.
                idSensor.SensorId = dataBytes[0] | (dataBytes[1] << 8) | (dataBytes[2] << 16);
                return idSensor.SensorId;
            }

            if (length == 1)
            {
                if (dataBytes[0] == 0xff)
                    return -1;

                idSensor.IsAvailable = true;
                // A 1-byte slot carries no ID, so the return value 1 only signals availability and
                // SensorId is left as it was.
                return 1;
            }

            return -1;
        }
        #endregion
    }
}
