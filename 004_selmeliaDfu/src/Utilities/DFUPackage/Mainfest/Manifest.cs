/*
 * JSON model of a DFU package manifest. Each firmware part maps to the file names of its binary
 * and its init packet.
 */
using Newtonsoft.Json;

namespace selmelia.Dfu.Utilities.DFUPackage.Mainfest {
    public class ManifestWrapper {
        public Manifest Manifest;
    }

    public class Manifest {
        [JsonProperty("application")]
        public ManifestFirmwareInfo Application;
        [JsonProperty("softdevice")]
        public ManifestFirmwareInfo Softdevice;
        [JsonProperty("bootloader")]
        public ManifestFirmwareInfo Bootloader;

        [JsonProperty("softdevice_bootloader")]
        public SoftdeviceBootloaderInfo SoftdeviceBootloader;

        /// <summary>
        /// Valid with exactly one system image, with or without an application, or with only an
        /// application. For example, softdevice plus bootloader counts as 2 and is rejected.
        /// </summary>
        public bool Valid {
            get {
                bool hasApplication = Application != null;
                int systemImages = 0;
                systemImages += Softdevice == null ? 0 : 1;
                systemImages += Bootloader == null ? 0 : 1;
                systemImages += SoftdeviceBootloader == null ? 0 : 1;
                return systemImages == 1 || (systemImages == 0 && hasApplication);
            }
        }
    }

    public class ManifestFirmwareInfo {
        [JsonProperty("bin_file")]
        public string BinFile;
        [JsonProperty("dat_file")]
        public string DatFile;

        [JsonIgnore]
        public bool Valid => BinFile != null;

    }

    public class SoftdeviceBootloaderInfo : ManifestFirmwareInfo {
        [JsonProperty("bl_size")]
        public uint BlSize;
        [JsonProperty("sd_size")]
        public uint SdSize;
    }
}
