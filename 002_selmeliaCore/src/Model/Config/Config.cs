/*
 * Holds static configuration: a database file name and the fixed list of known Bluetooth
 * characteristics, with a lookup that returns one entry by its definition type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using selmelia.Core.Bluetooth.Definitions.Characteristics;
using selmelia.Core.Enums;
using selmelia.Core.Model.Bluetooth;

namespace selmelia.Core.Model.Config
{
    public static class Config
    {
        public static class Static
        {
            public static TDefinition GetCharacteristicDefinition<TDefinition>() where TDefinition : Characteristic
            {
                // Returns the first entry in list order assignable to TDefinition; First throws
                // InvalidOperationException if none matches, and asking for Characteristic itself
                // yields the DFU entry.
                return (TDefinition)Characteristics.First(d => d is TDefinition);
            }


            /// <summary>
            /// Not readonly, so any code can reassign it at runtime.
            /// </summary>
            public static string DatabaseFileName = "selmelia.db";
            
            
            /// <summary>
            /// The DFU entry is a plain Characteristic; the rest are definition subclasses that
            /// GetCharacteristicDefinition finds by type.
            /// </summary>
            public static readonly IEnumerable<Characteristic> Characteristics = new List<Characteristic>()
            {
                new Characteristic(BleCharacteristicOption.CharacteristicDfu, new Guid("8ec90003-f315-4f60-9fb8-838830daea50"), true),
                new Characteristic1Definition(),
                new Characteristic2Definition(),
                new Characteristic4Definition(),
                new Characteristic5Definition(),
                new Characteristic6Definition(),
                new Characteristic7Definition(),
                new Characteristic8Definition(),
                new Characteristic9Definition(),
                new Characteristic10Definition(),
            };

        }
    }
}
