/*
 * Simulates a component temperature sensor by storing each generated demo value and raising a
 * characteristic update with an empty payload, so the read path returns the stored number instead
 * of parsing bytes.
 */
using System.Threading;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoComponentTemperature : ComponentTemperature1Sensor, IDemoSensor
    {
        private CancellationTokenSource _tokenSource;
        private double _fakeValue = 0;

        public DemoComponentTemperature(int sensorId) : base(sensorId, null)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            // The bytes are ignored, and the cast truncates the stored value, so 21.7 becomes 21.
            return (int?)_fakeValue;
        }

        protected override double RawValueToValue(int rawValue)
        {
            return rawValue;
        }

        public void StartSensorUpdates()
        {
            // Any earlier update run is cancelled before a new token is created.
            StopSensorUpdates();

            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;

            this.RunSensorValueUpdates<Characteristic8Definition>(value =>
            {
                _fakeValue = value;
                CharacteristicValueUpdated(new byte[] { });
            }, DemoValues, 10, token);
        }

        public void StopSensorUpdates()
        {
            // The null-conditional call makes stopping without a prior start do nothing.
            _tokenSource?.Cancel();
            _tokenSource = null;
        }
    }
}
