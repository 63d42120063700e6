/*
 * Simulates GPS speed by pushing values from DemoValues through the normal sensor update path in
 * place of device data. Each value lands in _fakeValue, CharacteristicValueUpdated is raised with
 * an empty array, and ReadRawValue returns the stored number as an int.
 */
using System.Threading;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoGpsSpeedSensor : GpsSpeedSensor, IDemoSensor
    {
        private CancellationTokenSource _tokenSource;
        private double _fakeValue;

        public DemoGpsSpeedSensor(int sensorId)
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
            // Cancels the token of any earlier run before creating a new one, so restarting does
            // not leave the old run's token live.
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
