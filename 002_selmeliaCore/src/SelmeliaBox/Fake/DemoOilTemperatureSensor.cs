/*
 * Simulates oil temperature: StartSensorUpdates feeds DemoValues through RunSensorValueUpdates,
 * storing each value in _fakeValue and signalling CharacteristicValueUpdated with an empty array.
 * ReadRawValue ignores that array and returns the stored value, and RawValueToValue passes the
 * integer through unchanged, so only the whole part of each value survives.
 */
using System.Threading;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoOilTemperatureSensor : OilTemperature1Sensor, IDemoSensor
    {
        private CancellationTokenSource _tokenSource;
        private double _fakeValue;

        public DemoOilTemperatureSensor(int sensorId)
            : base(sensorId, null)
        {
        }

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
            // The null-conditional makes stopping a sensor that never started a no-op, and
            // clearing the field lets a later start begin with a fresh token source.
            _tokenSource?.Cancel();
            _tokenSource = null;
        }
    }
}
