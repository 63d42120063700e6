/*
 * Immutable description of a Bluetooth characteristic: its option type, its Guid and a Manuel
 * flag, all fixed at construction.
 */
using System;

namespace selmelia.Core.Model.Bluetooth
{
    /// <summary>
    /// Config.Static.Characteristics holds plain instances and subclasses of this type and searches
    /// them by runtime type.
    /// </summary>
    public class Characteristic
    {
        public Enums.BleCharacteristicOption CharacteristicType { get; }
        public Guid Id { get; }
        public bool Manuel { get; }

        public Characteristic(Enums.BleCharacteristicOption characteristicType, Guid id,
            bool manuel)
        {
            CharacteristicType = characteristicType;
            Id = id;
            Manuel = manuel;
        }
    }
}
