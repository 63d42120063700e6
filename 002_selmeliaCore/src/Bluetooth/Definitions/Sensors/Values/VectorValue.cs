/*
 * Holds one three-channel sensor reading, keeping the raw integers and the doubles converted from
 * them by the given SensorConfig. Equality and hashing look only at the raw channels, so readings
 * with equal raw counts compare equal even if they were converted differently.
 */
using selmelia.Core.Model.Sensor;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Values
{
    /// <summary>
    /// A sensor value, with three channels
    /// </summary>
    public class VectorValue : ISensorValue
    {
        public VectorValue(int rawX, int rawY, int rawZ, SensorConfig sensorConfig)
        {
            RawX = rawX;
            RawY = rawY;
            RawZ = rawZ;

            // The converted values are computed once here and stored, so X, Y and Z stay fixed
            // after construction.
            X = sensorConfig.ValueFromRawValue(rawX);
            Y = sensorConfig.ValueFromRawValue(rawY);
            Z = sensorConfig.ValueFromRawValue(rawZ);
        }

        public int RawX { get; }
        public int RawY { get; }
        public int RawZ { get; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public int RawValue => RawX;

        public int? RawValue2 => RawY;

        public int? RawValue3 => RawZ;

        private bool Equals(VectorValue other)
        {
            return RawX == other.RawX && RawY == other.RawY && RawZ == other.RawZ;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requiring the exact same runtime type keeps Equals symmetric if a subclass is ever
            // compared with a plain VectorValue.
            if (obj.GetType() != GetType())
                return false;
            return Equals((VectorValue) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = RawX;
                // Unchecked lets the multiply wrap on overflow; for raw (1, 2, 3) this gives 399,
                // then 158400.
                hashCode = (hashCode * 397) ^ RawY;
                hashCode = (hashCode * 397) ^ RawZ;
                return hashCode;
            }
        }
    }
}
