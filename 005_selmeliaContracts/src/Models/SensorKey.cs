using System;
using selmelia.Contracts.Enums;

namespace selmelia.Contracts.Models
{
    /// <summary>
    /// Identifies a sensor by kind and box sensor id; equal by value (used as dictionary key).
    /// </summary>
    public sealed class SensorKey : IEquatable<SensorKey>
    {
        public SensorKey(SensorTypeOption sensorType, int? sensorId)
        {
            SensorType = sensorType;
            SensorId = sensorId;
        }

        public SensorTypeOption SensorType { get; }
        public int? SensorId { get; }

        public bool Equals(SensorKey other) => other != null && SensorType == other.SensorType && SensorId == other.SensorId;
        public override bool Equals(object obj) => Equals(obj as SensorKey);
        public override int GetHashCode() => HashCode.Combine(SensorType, SensorId);
        public override string ToString() => $"{SensorType}/{SensorId}";
    }
}
