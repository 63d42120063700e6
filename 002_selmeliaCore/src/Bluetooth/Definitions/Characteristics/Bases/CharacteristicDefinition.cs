using selmelia.Core.Enums;
using selmelia.Core.Model.Bluetooth;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics.Bases
{
    /// <summary>
    /// Base of the box characteristic definitions: a known characteristic whose readers and writers
    /// first check that they were handed this characteristic.
    /// </summary>
    public abstract class CharacteristicDefinition : Characteristic
    {
        protected CharacteristicDefinition(BleCharacteristicOption characteristicType, Guid id, bool manuel)
            : base(characteristicType, id, manuel)
        {
        }

        protected void CheckCharacteristic(ICharacteristic characteristic)
        {
            if (characteristic == null)
                throw new ArgumentNullException(nameof(characteristic));

            if (characteristic.Id != Id)
                throw new ArgumentException($"Characteristic {characteristic.Id} is not {CharacteristicType} ({Id})", nameof(characteristic));
        }
    }
}
