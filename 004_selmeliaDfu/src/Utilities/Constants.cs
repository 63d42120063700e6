/*
 * Bit flags for firmware parts, combined with OR to select several parts.
 */
using selmelia.Dfu.Firmware;

namespace selmelia.Dfu.Utilities {
    public class Constants {
        public const byte FirmwareTypeSoftdevice = 1;
        public const byte FirmwareTypeBootloader = 2;
        public const byte FirmwareTypeApplication = 4;
    }
}
