/*
 * Decodes a three-byte sensor ID from a slot of a Bluetooth characteristic payload and checks it
 * against the ID range configured for that slot's sensor types. The constructor fills
 * CharacteristicsContent with IdSensor entries. CheckIds picks the entry whose
 * StartPositionInCharacteristic equals the given offset, reads the bytes there and records the
 * outcome on that entry through IsAvailable and SensorId. Callers get -1 for an unknown slot or an
 * out-of-range ID, the NoId constant for an all-0xFF slot or a slot with no usable range, and
 * otherwise the decoded ID. CharacteristicUuid resolves this converter's characteristic ID from
 * Config.Static.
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
    public class Characteristic2Converter : IIdCharacteristicsConverter
    {
        /// <summary>
        /// Returned instead of a decoded ID when a slot holds 0xFFFFFF or no configured range
        /// applies; it is never written to the IdSensor.
        /// </summary>
        private const int NoId = 23;

        public Characteristic2Converter()
        {
            // The integers 0 to 33 step by three, matching the three-byte buffer that CheckIds
            // fills. The order inside each type list matters, because CheckIds takes the ID range
            // from the first listed type that has a SensorConfig.
            CharacteristicsContent = new List<IdSensor>()
            {
                //mpu temperature & humidity
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.MpuTempHum,
                             0,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.MpuPressure
                             }),
                //ph & orp
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.PhOrp,
                             3,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.PhTemp,
                                 selmelia.Contracts.Enums.SensorTypeOption.OrpTemp
                             }),
                //chlorine
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Chlorine,
                             6,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.ChlorineTemp,
                             }),
                //mpu tilt & radiation
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.MpuTilt,
                             9,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.DosisRate,
                                 selmelia.Contracts.Enums.SensorTypeOption.MpuAcceleration
                             }),
                //deap fake
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.DeapFake,
                             12,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.DeapDetection,
                             }),
                //deap
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Deap,
                             15,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.DeapLevel,
                             }),
                //eat
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Eat,
                             18,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.EatLostImpulses,
                             }),
                //distance
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Distance,
                             21,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.DistanceVolume,
                                 selmelia.Contracts.Enums.SensorTypeOption.DistanceWaterTemperature
                             }),
                //gsm
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Gsm,
                             24,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.GsmPower,
                             }),
                //gps
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Gps,
                             27,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.GpsHeight
                             }),
                //sd
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Sd,
                             30,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.SdSize,
                             }),
                //power
                new IdSensor(selmelia.Contracts.Enums.SensorTypeOption.Power,
                             33,
                             new List<selmelia.Contracts.Enums.SensorTypeOption>()
                             {
                                 selmelia.Contracts.Enums.SensorTypeOption.PowerInput,
                             })
            };
        }

        /// <summary>
        /// Single throws if Config.Static has no Characteristic2 entry or more than one.
        /// </summary>
        public string CharacteristicUuid => Config.Static.Characteristics.Single(x => x.CharacteristicType == BleCharacteristicOption.Characteristic2).Id.ToString();

        public List<IdSensor> CharacteristicsContent { get; }

        /// <summary>
        /// Precondition: length must be at most 3 and startPosition plus length must lie within
        /// input, or Array.Copy throws.
        /// </summary>
        public int CheckIds(int startPosition, int length, byte[] input, IEnumerable<SensorConfig> sensorConfigs)
        {
            var dataBytes = new byte[3];

            Array.Copy(input, startPosition, dataBytes, 0, length);

            // On a little-endian host this reversal, together with the shifts below, reads the
            // slot most significant byte first: input bytes 00 01 2C become 0x00012C, which is
            // 300.
            if (BitConverter.IsLittleEndian) Array.Reverse(dataBytes);

            // SingleOrDefault also throws if two entries share a start position, so start
            // positions must stay unique.
            var characteristicSource = CharacteristicsContent.SingleOrDefault(x => x.StartPositionInCharacteristic == startPosition);

            if (characteristicSource == null) return -1;

            var selectedIdSensor = CharacteristicsContent.SingleOrDefault(x => x.StartPositionInCharacteristic == startPosition);

            if(selectedIdSensor == null) return -1;

            // The 0xFFFFFF check comes before any config lookup, so such a slot returns NoId and
            // leaves IsAvailable and SensorId untouched.
            if (dataBytes[0] == 0xFF && dataBytes[1] == 0xFF && dataBytes[2] == 0xFF) return NoId;

            var sensors = sensorConfigs.ToList();

            var idMin = 0d;
            var idMax = 0d;
            // The first type in the entry's list that has a SensorConfig supplies both bounds; for
            // the tilt entry, DosisRate wins over MpuAcceleration when both are configured.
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
            
            // Both bounds are still zero when no config matched or the matching config gave a zero
            // range; the entry's state is then left as it was.
            if (idMin == 0 && idMax == 0) return NoId;

            var value = (dataBytes[2] << 16) | (dataBytes[1] << 8) | dataBytes[0];
            // Bounds are inclusive: with min 100 and max 500, an ID of 300 sets IsAvailable to
            // true, while 600 sets it to false.
            if (value >= idMin && value <= idMax) selectedIdSensor.IsAvailable = true;
            else selectedIdSensor.IsAvailable = false;

            // The assignment stores and returns the same value, so the entry's SensorId becomes
            // the decoded ID when it is in range and -1 otherwise, for example 300 or -1 in the
            // case above.
            return selectedIdSensor.SensorId = selectedIdSensor.IsAvailable ? value : -1;
        }
    }
}
