/*
 * Declares a sensor-id characteristic backed by a Characteristic4Converter, whose sensor lookup
 * reports nothing.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.CharacteristicsConverter;
using selmelia.Core.Enums;
using selmelia.Data.Entities;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    /// <summary>
    /// Defines the characteristic 4.
    /// </summary>
    public class Characteristic4Definition : SensorIdsCharacteristicDefinition
    {
        public Characteristic4Definition() : base(BleCharacteristicOption.Characteristic4,
            new Guid("00000004-1212-efde-1523-785fef13d122"), new Characteristic4Converter(), false)
        {
        }

        public override IEnumerable<ISensor> GetAvailableSensors(ICharacteristic characteristic,
            IEnumerable<SensorConfig> sensorConfigs)
        {
            // Always empty: the value and configs are ignored, and the base class's id decoding is
            // not called.
            var result = new ISensor[0];

            return result;
        }
    }
}
