/*
 * A latitude and longitude pair stored as a sensor value. Device readings keep the raw integers
 * plus degrees converted by their configs and rounded to 7 decimals. The JSON constructor takes
 * degrees directly, marks the instance as demo and leaves the raw fields at 0. Equality compares
 * raw integers, or degrees when this instance is a demo one, while the hash code always uses the
 * raw fields.
 */
using selmelia.Core.Model.Sensor;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Values
{
    public class CoordinateValue : ISensorValue
    {
        private readonly bool _isDemo;


        public CoordinateValue(int rawLatitude, int rawLongitude, SensorConfig sensorConfigLat, SensorConfig sensorConfigLong)
        {
            RawLatitude = rawLatitude;
            RawLongitude = rawLongitude;
            Latitude = Math.Round(sensorConfigLat.ValueFromRawValue(rawLatitude), 7);
            Longitude = Math.Round(sensorConfigLong.ValueFromRawValue(rawLongitude), 7);
        }

        [Newtonsoft.Json.JsonConstructor]
        public CoordinateValue(double rawLatitude, double rawLongitude)
        {
            Latitude = rawLatitude;
            Longitude = rawLongitude;

            _isDemo = true;
        }

        public CoordinateValue()
        {
        }


        public int RawLatitude { get; }
        public int RawLongitude { get; }

        public double Latitude { get; }
        public double Longitude { get; }


        public int RawValue => RawLatitude;
        public int? RawValue2 => RawLongitude;
        public int? RawValue3 => null;


        private bool Equals(CoordinateValue other, bool isDemo)
        {
            if (isDemo)
                return Latitude == other.Latitude && Longitude == other.Longitude;

            return RawLatitude == other.RawLatitude && RawLongitude == other.RawLongitude;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;

            // Only this instance's demo flag decides which fields are compared, so the result can
            // depend on which side Equals is called on.
            return Equals((CoordinateValue)obj, _isDemo);
        }

        public override int GetHashCode()
        {
            return RawLatitude.GetHashCode() * 397 ^ RawLongitude.GetHashCode();
        }

        public override string ToString()
        {
            // Shows 5 decimals even though up to 7 are stored.
            return $"({Latitude:N5}|{Longitude:N5})";
        }
    }
}
