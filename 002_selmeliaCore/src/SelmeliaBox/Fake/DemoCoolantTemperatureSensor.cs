/*
 * Simulates a coolant temperature reading by feeding values from DemoValues into the sensor base
 * class in place of Bluetooth data. StartSensorUpdates runs the update loop with a cancellation
 * token. Each value is parked in _fakeValue and announced through CharacteristicValueUpdated, and
 * ReadRawValue hands it back truncated to an int.
 */
using System.Threading;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoCoolantTemperatureSensor : CoolantTemperature1Sensor, IDemoSensor
    {
        private CancellationTokenSource _tokenSource;
        private double _fakeValue;

        public DemoCoolantTemperatureSensor(int sensorId)
            : base(sensorId, null)
        {
        }

        /// <summary>
        /// Ignores bytes and returns _fakeValue truncated toward zero, so 87.9 becomes 87.
        /// </summary>
        protected override int? ReadRawValue(byte[] bytes)
        {
            return (int)_fakeValue;
        }

        protected override double RawValueToValue(int rawValue)
        {
            return rawValue;
        }

        public void StartSensorUpdates()
        {
            StopSensorUpdates();
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;
            this.RunSensorValueUpdates(value =>
            {
                _fakeValue = value;
                base.CharacteristicValueUpdated(new byte[0]);
            }, DemoValues, 10, token);
        }

        public void StopSensorUpdates()
        {
            _tokenSource?.Cancel();
            _tokenSource = null;
        }
    }
}
