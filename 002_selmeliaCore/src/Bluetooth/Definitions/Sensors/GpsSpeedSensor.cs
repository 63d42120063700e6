/*
 * Reads GPS speed as a single byte from the characteristic 9 notification and shows it as a whole
 * number. Normal readings are green and both caution limits are red.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using System;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class GpsSpeedSensor : AnalogInstrumentSensor<Characteristic9Definition>, IDigitalSensor
    {
        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Red;
        public override Color MaxCautionColor => Color.Red;
        public override SensorTypeOption SensorType => SensorTypeOption.Gps;

        protected override int FilterMaxValueStep => 50;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(1);
        protected override string ValueFormatSpecifier => "N0";


        public GpsSpeedSensor(int sensorId, RawValueCache cache = null)
            : base(sensorId, cache)
        {
        }

        /// <summary>
        /// Takes the byte at offset 18. A missing byte gives null, and the value 255 is also mapped
        /// to null, so only 0 to 254 are passed on as speeds.
        /// </summary>
        protected override int? ReadRawValue(byte[] bytes)
        {
            var bytePosition18 = bytes.ReadByte(18);
            int? rawValue = bytePosition18 == null ? null : (int?)bytePosition18;

            return rawValue == 255 ? null :
                bytePosition18 == null ? null :
                (int?)bytePosition18;
        }

    }
}
