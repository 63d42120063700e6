/*
 * Registers a characteristic by type and UUID; it adds no byte accessors and relies on the base
 * definition.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Enums;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    public class Characteristic6Definition : CharacteristicDefinition
    {
        public Characteristic6Definition() : base(BleCharacteristicOption.Characteristic6,
            new Guid("0000000c-1212-efde-1523-785fef13d122"), false)
        {
        }
    }
}
