/*
 * Event data carrying a characteristic identifier and, optionally, the raw bytes received for it;
 * the one-argument constructor leaves Value null.
 */
using System;

namespace selmelia.Core.Events
{
    public class Characteristic_ValueUpdated_EventArgs : EventArgs
    {
        private byte[] value;
        private string characteristicUUID;

        public Characteristic_ValueUpdated_EventArgs(string characteristicUUID)
        {
            CharacteristicUUID = characteristicUUID;
        }
        /// <summary>
        /// The first argument is stored in CharacteristicUUID here as well, so both constructors
        /// fill the same property.
        /// </summary>
        public Characteristic_ValueUpdated_EventArgs(string characteristicName, byte[] value)
        {
            CharacteristicUUID = characteristicName;
            Value = value;
        }

        public byte[] Value
        {
            get => value;
            set => this.value = value;
        }

        public string CharacteristicUUID
        {
            get => characteristicUUID;
            set => characteristicUUID = value;
        }
    }
}
