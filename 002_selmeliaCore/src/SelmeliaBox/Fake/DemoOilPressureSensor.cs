/*
 * Simulates oil pressure by routing values from DemoValues through the sensor's normal update
 * path. Fractional pressures survive the integer raw value because ReadRawValue scales by 1000 and
 * RawValueToValue divides it back.
 */
using System.Threading;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoOilPressureSensor : OilPressure1Sensor, IDemoSensor
    {
        private CancellationTokenSource _tokenSource;
        private double _fakeValue;

        public DemoOilPressureSensor(int sensorId)
            : base(sensorId, null)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            // Keeps three decimals: 2.3456 becomes raw 2345, which RawValueToValue turns into
            // 2.345.
            return (int)(_fakeValue * 1000);
        }

        protected override double RawValueToValue(int rawValue)
        {
            // Dividing by 1000d forces floating-point division; integer division would drop the
            // fraction.
            return rawValue / 1000d;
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
            }, DemoValues, 1, token);
        }

        public void StopSensorUpdates()
        {
            _tokenSource?.Cancel();
            _tokenSource = null;
        }
    }
}
