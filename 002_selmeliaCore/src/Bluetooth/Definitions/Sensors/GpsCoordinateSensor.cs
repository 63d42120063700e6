/*
 * Decodes a GPS latitude and longitude pair from a characteristic 9 notification into a
 * CoordinateValue, formats it for display, and rebuilds coordinate entries from stored sensor
 * values. The live path (ReadValue) and the stored path (CreateValueEntry) convert raw numbers
 * through the same two static configs. Those configs are loaded once from the initial sensor
 * configs for the latitude and longitude sensor types, so every instance shares them. AllValues
 * reads back whatever coordinate entries the cache holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App = selmelia.Core.App;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using selmelia.Core.Model.Sensor;
using MvvmCross.Logging;
using SensorConfig = selmelia.Core.Model.Sensor.SensorConfig;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class GpsCoordinateSensor : ValueSensor<Characteristic9Definition, CoordinateValue>, IDigitalSensor
    {
        /// <summary>
        /// Shared by all instances and set once in the static constructor, which runs before any
        /// instance or static member is used.
        /// </summary>
        private static SensorConfig _configLat;
        private static SensorConfig _configLong;

        public override SensorTypeOption SensorType => SensorTypeOption.GpsCoordinate;

        static GpsCoordinateSensor()
        {
            var latSensorConfig = Data.Entities.SensorConfig.InitialSensorConfigs.FirstOrDefault(x => x.SensorType == SensorTypeOption.GpsLatitude);
            var longSensorConfig = Data.Entities.SensorConfig.InitialSensorConfigs.FirstOrDefault(x => x.SensorType == SensorTypeOption.GpsLongitude);

            _configLat = new SensorConfig(latSensorConfig!);
            _configLong = new SensorConfig(longSensorConfig!);
        }

        public GpsCoordinateSensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }

        public string ValueText => Text();

        /// <summary>
        /// Reads two unsigned 3-byte fields at offsets 12 and 15. The pair is accepted only if both
        /// fields exist, each lies in its config's raw range, and they are not both zero. For
        /// example, raw (0, 0) yields null, so a zero fix is reported as no value. The raw pair and
        /// the result are logged at trace level.
        /// </summary>
        protected override CoordinateValue? ReadValue(byte[] value)
        {
            var rawLatitude = value.ReadUnsigned3Bytes(12);
            var rawLongitude = value.ReadUnsigned3Bytes(15);

            CoordinateValue? coordinateValue = null;
            if (rawLatitude.HasValue && _configLat.IsRawValueInRange(rawLatitude.Value) &&
                rawLongitude.HasValue && _configLong.IsRawValueInRange(rawLongitude.Value) &&
                (rawLatitude != 0 || rawLongitude != 0))
            {
                coordinateValue = new CoordinateValue(rawLatitude.Value, rawLongitude.Value, _configLat, _configLong);
            }

            App.Log.Trace($"{GetType().Name}: ({rawLatitude}|{rawLongitude}) -> {coordinateValue}");

            return coordinateValue;
        }

        private string Text()
        {
            var unitText = SensorType.UnitText(Settings.Unit);

            if (Value != null)
            {
                return $"({Value.Latitude:N5}|{Value.Longitude:N5}) {unitText}";
            }

            return $"- {unitText}";
        }

        public List<CoordinateValue> AllValues()
        {
            // Keeps only the cache entries that hold coordinates and skips entries of any other
            // value type.
            return Cache.GetAllValues().OfType<ValueEntry<CoordinateValue>>().Select(e => e.Value).ToList();
        }

        public static IValueEntry CreateValueEntry(Data.Entities.SensorValue sensorValue)
        {
            if (sensorValue.RawValue2 == null)
            {
                // RawValue holds the latitude and RawValue2 the longitude, so a row without the
                // second raw value cannot form a pair.
                throw new NotSupportedException("Missing raw value 2");
            }

            return new ValueEntry<CoordinateValue>(new CoordinateValue(sensorValue.RawValue, sensorValue.RawValue2.Value, _configLat, _configLong), sensorValue.Time);
        }
    }
}
