/*
 * Declares a fixed characteristic definition by passing its option value, a fixed GUID and false
 * to the CharacteristicDefinition base constructor.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Enums;
using System;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    public class Characteristic10Definition : CharacteristicDefinition
    {
        public Characteristic10Definition() : base(BleCharacteristicOption.Characteristic10, new Guid("00000020-1212-efde-1523-785fef13d122"), false)
        {
        }
    }
}
