/*
 * Registers a characteristic by type and UUID; it adds no byte accessors and relies on the base
 * definition.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Enums;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    public class Characteristic8Definition : CharacteristicDefinition
    {
        public Characteristic8Definition() : base(BleCharacteristicOption.Characteristic8,
            new Guid("00000016-1212-efde-1523-785fef13d122"), false)
        {
        }
    }
}
