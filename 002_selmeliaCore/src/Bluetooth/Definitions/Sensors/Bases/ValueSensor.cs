/*
 * Base for sensors whose payload decodes into a structured value object rather than one integer.
 * Each payload goes through ReadValue into Value, and each new non-null value that differs by
 * Equals is appended to the cache before ValueChanged fires. No filter, delay or caution logic
 * applies here.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using JetBrains.Annotations;
using MvvmCross;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public abstract class ValueSensor<TDefinition, TValue> : Sensor<TDefinition>
        where TDefinition : CharacteristicDefinition
        where TValue : ISensorValue
    {
        private RawValueCache _cache;
        private TValue _value;


        protected ValueSensor(int? sensorId, [CanBeNull] RawValueCache cache) : base(sensorId)
        {
            _cache = cache;
        }


        /// <summary>
        /// Resolved lazily for SensorConfig.DataSensor, so SensorConfig must be set before the
        /// first non-null value arrives.
        /// </summary>
        public RawValueCache Cache => _cache ?? (_cache = Mvx.IoCProvider.Resolve<ISensorValueService>().GetOrCreateEmptyCache(SensorConfig.DataSensor));


        public event System.EventHandler ValueChanged;

        public TValue Value
        {
            get => _value;
            private set
            {
                // Equality uses the value type's Equals, so a repeated reading is neither cached
                // nor announced; null is never cached, so a reset adds no entry.
                if (Equals(_value, value))
                    return;

                if (value != null)
                    Cache.Append(value);

                _value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected abstract TValue ReadValue(byte[] value);

        #region Sensor

        protected override void CharacteristicValueUpdated(byte[] value)
        {
            base.CharacteristicValueUpdated(value);

            Value = ReadValue(value);
        }

        #endregion

        #region ISensor


        public override void ResetSensor()
        {
            base.ResetSensor();

            Value = default;
        }

        #endregion
    }
}
