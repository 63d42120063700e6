/*
 * Rpm sensor on Characteristic10Definition. It decodes an unsigned rpm field and converts raw
 * values using the stroke option and cylinder value set through SetVehicle, rounding to the
 * nearest 10. Until SetVehicle receives a non-null vehicle, every conversion logs a warning and
 * returns 0. Jumps larger than 600 rpm are held for half a second before being applied.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;
using selmelia.Core.Resources;
using selmelia.Data.Entities;
using MvvmCross;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;

namespace selmelia.Core.Bluetooth.Definitions.Sensors
{
    public class RpmSensor : AnalogInstrumentSensor<Characteristic10Definition>, IDigitalSensor, IBarSensor
    {
        protected override string ValueFormatSpecifier { get; } = "N0";

        public RpmSensor(int sensorId, RawValueCache cache = null) : base(sensorId, cache)
        {
        }

        #region Sensor

        public override Color Color => Color.Green;
        public override Color MinCautionColor => Color.Red;
        public override Color MaxCautionColor => Color.Red;

        #endregion

        #region IBasicSensor

        public override selmelia.Contracts.Enums.SensorTypeOption SensorType => selmelia.Contracts.Enums.SensorTypeOption.Rpm;

        #endregion

        #region DigitalSensor

        /// <summary>
        /// Example: going from 2000 to 3000 rpm is a jump of 1000, which exceeds 600, so 3000 waits
        /// 0.5 s and is applied unless an accepted or equal reading arrives first.
        /// </summary>
        protected override int FilterMaxValueStep => 600;

        protected override System.TimeSpan FilterDelayTime => System.TimeSpan.FromSeconds(0.5);

        protected override double RawValueToValue(int rawValue)
        {
            if (_strokeOption == null)
            {
                Log.Warn(GetType().Name + ": StrokeOption has no value!");
                return 0;
            }

            // The int cast means any cylinder value below 1, such as 0.5, is also treated as 0.
            if ((int)_cylinder == 0)
            {
                Log.Warn(GetType().Name + ": Cylindervalue is 0!");
                return 0;
            }

            // If (int)stroke were 2 with cylinder 1, raw 1000 gives 1000/100*60*2/1 = 1200, then
            // 120 after dividing by 10, then 1200. Math.Round sends midpoints to even, so 1245
            // becomes 124.5, then 124, then 1240.
            return System.Math.Round((rawValue / 100f * 60f * (int)_strokeOption.Value / _cylinder) / 10) * 10;
        }

        public override string ValueText
        {
            get
            {
                var text = $"{Value?.ToOtherIfNeeded(SensorType).ToString(ValueFormatSpecifier) ?? "-"} {Strings.UnitRPMDigital}";
                // Right-aligned in 11 characters so the text keeps a fixed width as the digit
                // count changes.
                return $"{text,11}";
            }
        }

        #endregion

        protected override int? ReadRawValue(byte[] bytes)
        {
            return bytes.ReadUnsignedRpmBytes();
        }

        public override string ToString()
        {
            return $"[RpmSensor ({Value} rpm)]";
        }

        private selmelia.Contracts.Enums.StrokeOption? _strokeOption;
        private double _cylinder;

        /// <summary>
        /// A null vehicle leaves the previous stroke and cylinder settings in place.
        /// </summary>
        public void SetVehicle(Vehicle vehicle)
        {
            if (vehicle == null)
                return;

            _strokeOption = vehicle.Stroke;
            _cylinder = vehicle.Cylinder;
        }
    }
}
