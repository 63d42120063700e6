// The firmware package to upload: a zip read by DFUZipStream, with the parts chosen by DFUFirmwareType.
using System;
using System.IO;
using selmelia.Dfu.Utilities;
using selmelia.Dfu.Utilities.Exceptions;

namespace selmelia.Dfu.Firmware
{
    public enum DFUFirmwareType : byte
    {
        Softdevice = 1,
        Bootloader = 2,
        SoftdeviceBootloader = 3,
        Application = 4,
        SoftdeviceBootloaderApplication = 7
    }

    public interface IDFUStream
    {
        int CurrentPart { get; }
        int Parts { get; }
        uint CurrentPartType { get; }
        DFUFirmwareSize Size { get; }
        DFUFirmwareSize CurrentPartSize { get; }
        byte[] Data { get; }
        byte[] InitPacket { get; }
        bool HasNextPart();
        void SwitchToNextPart();
    }

    public class DFUFirmware
    {
        private readonly IDFUStream _stream;

        /// <summary>
        /// A package that is no zip, has no valid manifest or lacks a listed file leaves the firmware not Valid.
        /// </summary>
        public DFUFirmware(Stream zipFile, DFUFirmwareType type)
        {
            try
            {
                _stream = new DFUZipStream(zipFile, type);
            }
            catch (Exception e) when (e is InvalidDataException || e is DFUZipStreamNoManifestException ||
                                      e is DFUZipStreamInvalidManifestException || e is DFUZipStreamFileNotFoundException ||
                                      e is DFUZipStreamTypeNotFoundException)
            {
            }
        }

        public bool Valid => _stream != null;
        public int Parts => _stream.Parts;
        public int CurrentPart => _stream.CurrentPart;
        public DFUFirmwareSize Size => _stream.Size;
        public byte[] Data => _stream.Data;
        public byte[] InitPacket => _stream.InitPacket;

        public bool HasNextPart() => _stream.HasNextPart();

        public void SwitchToNextPart() => _stream.SwitchToNextPart();
    }
}
