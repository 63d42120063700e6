/*
 * Base for oil pressure sensors that read an unsigned 16-bit field at a position chosen by the
 * subclass in the characteristic 8 notification. It clamps values just below the 16-bit maximum to
 * zero and ignores caution states while the engine is off.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Model;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Helpers;
using System;
using MvvmCross;

#nullable enable

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public abstract class OilPressureSensor : Bases.AnalogInstrumentSensor<Characteristic8Definition>, Bases.IDigitalSensor
    {
        public abstract override SensorTypeOption SensorType { get; }
        protected abstract int RawValuePosition { get; }

        protected override int FilterMaxValueStep => 3;
        protected override TimeSpan FilterDelayTime => TimeSpan.FromSeconds(10);

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Red;
        public override Color MaxCautionColor => Color.Red;

        public OilPressureSensor(int sensorId, RawValueCache cache)
            : base(sensorId, cache)
        {
        }

        protected override int? ReadRawValue(byte[] bytes)
        {
            var rawValue = bytes.ReadUnsignedShort(RawValuePosition);

            const double minValue = 500;
            double? dRawValue = rawValue == null ? null :(double?)rawValue;
            // Raw values from 65036 to 65534 become 0; for example, 65100 becomes 0. The value
            // 65535 and every value up to 65035 pass through unchanged.
            if (dRawValue > 65535 - minValue && rawValue < 65535)
            {
                rawValue = 0;
            }

            return rawValue == null ? null : (int?)rawValue;
        }

        protected override bool ShouldIgnoreCaution()
        {
            // With no current box the null result falls back to true, so cautions are ignored only
            // when a box reports its engine as off.
            return !(Mvx.IoCProvider.Resolve<SelmeliaBox.Contracts.ISelmeliaBoxService>().CurrentBox?.IsEngineOn() ?? true);
        }
    }
}
