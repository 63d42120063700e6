/*
 * Simulates engine RPM, optionally sharing a RawValueCache passed to the RpmSensor base. Values
 * from DemoValues are stored in _fakeValue and announced through CharacteristicValueUpdated.
 * ReadRawValue returns them as an int, and RawValueToValue rescales that int before handing it to
 * RpmSensor's own conversion.
 */
using System.Threading;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class DemoRpmSensor : RpmSensor, IDemoSensor
    {
        private CancellationTokenSource _tokenSource;
        private double _fakeValue;

        public DemoRpmSensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }
        
        protected override int? ReadRawValue(byte[] bytes)
        {
            return (int)_fakeValue;
        }

        protected override double RawValueToValue(int rawValue)
        {
            // Scales by 100/30 in float and truncates: raw 60 becomes 200, and raw 10 becomes 33
            // (33.33 cut down), before the base conversion runs.
            var value = (float)rawValue / 30 * 100;
            return base.RawValueToValue((int) value);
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
