using selmelia.Core.Bluetooth;

namespace selmelia.Core.Model
{
    /// <summary>
    /// Structure for new found BlueToothBox.
    /// </summary>
    public class BluetoothBoxFoundModel
    {
        /// <summary>
        /// Gets or sets Bluetooth Box.
        /// </summary>
        public BluetoothBox BluetoothBox { get; set; }
        /// <summary>
        /// Gets or sets if its a new search.
        /// </summary>
        public bool NewSearch { get; set; }
        /// <summary>
        /// Gets or sets if search cancel.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
