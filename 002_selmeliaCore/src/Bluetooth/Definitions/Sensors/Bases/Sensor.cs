/*
 * Base for a sensor fed by one BLE characteristic. The constructor looks up the typed definition
 * in the static config. RegisterCharacteristic attaches a characteristic and processes its current
 * value at once, and every later ValueUpdated notification goes through the same virtual
 * CharacteristicValueUpdated hook, where subclasses decode the bytes. Any value marks the sensor
 * connected, and IsConnectedChanged runs only when that flag actually flips. ResetSensor detaches
 * the characteristic and marks the sensor disconnected.
 */
using selmelia.Contracts.Attributes;
using selmelia.Contracts.Enums;
using selmelia.Contracts.Models;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Model.Sensor;
using MvvmCross;
using MvvmCross.Logging;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public abstract class Sensor<TDefinition> : ISensor
        where TDefinition : CharacteristicDefinition
    {
        /// <summary>
        /// Resolved per instance from the MvvmCross IoC container, so the log provider must be
        /// registered before any sensor is built.
        /// </summary>
        protected readonly IMvxLog Log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("Sensor");

        protected Sensor(int? sensorId)
        {
            SensorId = sensorId;

            Definition = selmelia.Core.Model.Config.Config.Static.GetCharacteristicDefinition<TDefinition>();
        }


        public abstract SensorTypeOption SensorType { get; }


        #region ISensor

        public SensorKey SensorKey => new SensorKey(SensorType, SensorId);
        public int? SensorId { get; }
        /// <summary>
        /// Position in the fixed SensorsSortId list; every unlisted type gets 200.
        /// </summary>
        public int SortId => SensorsSortId.GetSensorSortId(SensorType);

        public virtual SensorConfig SensorConfig { get; set; }

        public CategorySensorTypeOption Category => EnumSensorTypeOptionsAttribute.Get(SensorType);


        private bool _isConnected;

        public bool IsConnected
        {
            get => _isConnected;
            private set
            {
                if (Equals(_isConnected, value))
                    return;

                _isConnected = value;
                IsConnectedChanged(_isConnected);
            }
        }

        #endregion

        #region Characteristic

        public TDefinition Definition { get; }
        public CharacteristicDefinition CharacteristicDefinition => Definition;
        public ICharacteristic Characteristic { get; private set; }
        protected DateTime? FirstValueReceivedOn { get; private set; }

        #endregion


        #region Public Methods

        public void RegisterCharacteristic(ICharacteristic characteristic)
        {
            // Registering the same characteristic again is ignored, so the handler is never
            // subscribed twice; a different one replaces the old subscription.
            if (Equals(Characteristic, characteristic))
                return;

            if (Characteristic != null)
                Characteristic.ValueUpdated -= HandleCharacteristicValueUpdated;

            Characteristic = characteristic;

            if (Characteristic == null)
                return;

            // The current value is processed before subscribing, so the sensor shows the last
            // known value without waiting for a notification.
            CharacteristicValueUpdated(Characteristic.Value);
            Characteristic.ValueUpdated += HandleCharacteristicValueUpdated;
        }

        public virtual void ResetSensor()
        {
            RegisterCharacteristic(null);
            IsConnected = false;
        }

        #endregion

        protected virtual void CharacteristicValueUpdated(byte[] value)
        {
            // Set only once, and ResetSensor leaves it in place, so the five-second caution window
            // in SingleValueSensor counts from the very first value received.
            if (!FirstValueReceivedOn.HasValue)
                FirstValueReceivedOn = System.DateTime.UtcNow;

            IsConnected = true;
        }

        protected virtual void IsConnectedChanged(bool isConnected)
        {
        }

        public virtual void SensorConfigUpdated()
        {
        }


        private void HandleCharacteristicValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            CharacteristicValueUpdated(e.Characteristic.Value);
        }
    }
}
