/*
 * Simulates a GPS coordinate sensor by replaying demo coordinates loaded from an embedded JSON
 * resource. StartSensorUpdates starts a background replay that stores each coordinate in a field
 * and signals an update with an empty byte array. ReadValue then returns that stored coordinate
 * instead of decoding bytes. Constructing an instance loads the demo data and records how many
 * entries remain after consecutive duplicates are dropped.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using MvvmCross.Logging;
using MvvmCross;
using System;
using System.Linq;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoGpsCoordinateSensor : GpsCoordinateSensor, IDemoSensor
    {
        /// <summary>
        /// The count is static, so it is shared by all instances and overwritten by each
        /// construction.
        /// </summary>
        public static int ValueCount;

        private System.Threading.CancellationTokenSource _tokenSource;

        private System.Collections.Generic.List<CoordinateValue> _demoValues;
        private System.Collections.Generic.List<CoordinateValue> DemoValues
        {
            get
            {
                // The data is loaded on first access. A missing resource gives an empty list, and
                // the replay then sends nothing.
                return _demoValues  
                    ?? (_demoValues = new DemoSensorValuesImport().ImportSensorValueArray(SensorType));
            }
        }

        private CoordinateValue _fakeValue;

        public DemoGpsCoordinateSensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
            // Only neighbours equal to the last kept item are skipped, so A, A, B, A counts 3.
            ValueCount = DemoValues
                .Aggregate(new System.Collections.Generic.List<CoordinateValue>(), (result, current) =>
                 {
                     if (object.Equals(result.LastOrDefault(), current))
                     {
                         return result;
                     }
                     result.Add(current);
                     return result;
                 }).Count;
        }

        protected override CoordinateValue ReadValue(byte[] value)
        {
            return _fakeValue;
        }

        public void StartSensorUpdates()
        {
            // Cancels any earlier replay before creating a new token, so a second start does not
            // leave the old loop running.
            StopSensorUpdates();

            _tokenSource = new System.Threading.CancellationTokenSource();
            this.RunSensorValuesUpdates<Characteristic9Definition>(value =>
            {
                _fakeValue = value;
                // The empty array is never decoded, because ReadValue returns _fakeValue instead.
                CharacteristicValueUpdated(new byte[0]);
            },
            DemoValues,
            1,
            _tokenSource.Token);
            Cache.Clear();

        }

        public void StopSensorUpdates()
        {
            _tokenSource?.Cancel();
            _tokenSource = null;
        }

    }
}
