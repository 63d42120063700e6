/*
 * Loads a DFU zip package into memory. The root manifest.json decides which parts to load,
 * according to the requested type flags, and each part's binary and optional init packet are read
 * in full. A system image (softdevice, bootloader, or both combined) and an application can both
 * be loaded, which gives two parts. The system part is exposed first through Data and InitPacket,
 * and SwitchToNextPart moves to the application. Malformed or non-matching packages raise the
 * DFUZipStream exceptions.
 */
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Utilities.Exceptions;
using selmelia.Dfu.Utilities.DFUPackage.Mainfest;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;

namespace selmelia.Dfu.Utilities {
    public class DFUZipStream : IDFUStream {
        private readonly byte[] _systemBinaries;
        private readonly byte[] _appBinaries;
        private readonly byte[] _systemInitPacket;
        private readonly byte[] _appInitPacket;
        private readonly uint _softdeviceSize;
        private readonly uint _bootloaderSize;
        private readonly uint _applicationSize;

        /// <summary>
        /// Parts are numbered from 1; the value can only reach 2 through SwitchToNextPart.
        /// </summary>
        public int CurrentPart { get; private set; } = 1;
        /// <summary>
        /// Set to 2 in the constructor only when both a system image and an application were
        /// loaded.
        /// </summary>
        public int Parts { get; } = 1;
        /// <summary>
        /// Holds the Constants flag value of the part in Data, which is 3 for a combined softdevice
        /// and bootloader image.
        /// </summary>
        public uint CurrentPartType { get; private set; }

        public DFUFirmwareSize Size => new DFUFirmwareSize(_softdeviceSize, _bootloaderSize, _applicationSize);

        public DFUFirmwareSize CurrentPartSize {
            get {
                // With one part the whole size is current. With two parts, part 1 carries the
                // softdevice and bootloader sizes and part 2 the application size.
                if (Parts == 1) {
                    return new DFUFirmwareSize(_softdeviceSize, _bootloaderSize, _applicationSize);
                }

                return CurrentPart == 1
                    ? new DFUFirmwareSize(_softdeviceSize, _bootloaderSize, 0)
                    : new DFUFirmwareSize(0, 0, _applicationSize);
            }
        }

        /// <summary>
        /// The ZipArchive constructor throws if the stream is not a readable zip archive.
        /// </summary>
        public DFUZipStream(Stream stream, DFUFirmwareType type) : this(new ZipArchive(stream, ZipArchiveMode.Read), type) {
        }

        /// <summary>
        /// The whole file is read into memory first, so the archive works on a copy and not on the
        /// open file.
        /// </summary>
        public DFUZipStream(Uri pathToZip, DFUFirmwareType type)
            : this(new MemoryStream(File.ReadAllBytes(pathToZip.LocalPath)), type) {

        }

        internal DFUZipStream(ZipArchive archive, DFUFirmwareType type) {
            // GetEntry matches the full entry name, so manifest.json must sit at the archive root.
            ZipArchiveEntry manifestEntry = archive.GetEntry(_manifestFile);
            if (manifestEntry == null) {
                throw new DFUZipStreamNoManifestException();
            }

            using (var reader = new StreamReader(manifestEntry.Open())) {
                var manifestJson = reader.ReadToEnd();
                Manifest manifest;
                // Parse errors, and a JSON null that leaves no wrapper, are caught here. A wrapper
                // without a manifest yields null, which is rejected below, so every case ends as
                // DFUZipStreamInvalidManifestException.
                try {
                    manifest = JsonConvert.DeserializeObject<ManifestWrapper>(manifestJson).Manifest;
                } catch (Exception) {
                    throw new DFUZipStreamInvalidManifestException();
                }
                if (manifest != null && manifest.Valid) {
                    const byte system = Constants.FirmwareTypeBootloader | Constants.FirmwareTypeSoftdevice;
                    // The combined image is used only when the requested type has both the
                    // softdevice and bootloader bits, that is when (type & 3) == 3.
                    if (((byte)type & system) == system && manifest.SoftdeviceBootloader != null) {
                        SoftdeviceBootloaderInfo info = manifest.SoftdeviceBootloader;
                        var (binary, initPacket) = GetContentOf(info, archive);
                        _systemBinaries = binary;
                        _systemInitPacket = initPacket;

                        // Without sizes in the manifest the split is unknown. The image minus one
                        // byte counts as softdevice and one byte as bootloader, so both sizes are
                        // non-zero; for example, a 1000-byte binary gives 999 and 1.
                        if (info.SdSize + info.BlSize > 0) {
                            _softdeviceSize = info.SdSize;
                            _bootloaderSize = info.BlSize;
                        } else {
                            _softdeviceSize = (uint)binary.Length - 1;
                            _bootloaderSize = 1;
                        }
                        CurrentPartType = system;
                    }
                    const byte softdevice = Constants.FirmwareTypeSoftdevice;
                    // A standalone softdevice image counts its full length as the softdevice size.
                    if (((byte)type & softdevice) == softdevice && manifest.Softdevice != null) {
                        ManifestFirmwareInfo info = manifest.Softdevice;
                        if (_systemBinaries != null) {
                            throw new DFUZipStreamInvalidManifestException();
                        }
                        var (binary, initPacket) = GetContentOf(info, archive);
                        _systemBinaries = binary;
                        _systemInitPacket = initPacket;

                        _softdeviceSize = (uint) binary.Length;

                        CurrentPartType = softdevice;
                    }
                    const byte bootloader = Constants.FirmwareTypeBootloader;
                    // A standalone bootloader image counts its full length as the bootloader size.
                    if (((byte)type & bootloader) == bootloader && manifest.Bootloader != null) {
                        ManifestFirmwareInfo info = manifest.Bootloader;
                        if (_systemBinaries != null) {
                            throw new DFUZipStreamInvalidManifestException();
                        }
                        var (binary, initPacket) = GetContentOf(info, archive);
                        _systemBinaries = binary;
                        _systemInitPacket = initPacket;

                        _bootloaderSize = (uint) binary.Length;

                        CurrentPartType = bootloader;
                    }
                    const byte application = Constants.FirmwareTypeApplication;
                    // The application is loaded independently of any system image, so it can
                    // become the second part.
                    if (((byte)type & application) == application && manifest.Application != null) {
                        ManifestFirmwareInfo info = manifest.Application;
                        var (binary, initPacket) = GetContentOf(info, archive);
                        _appBinaries = binary;
                        _appInitPacket = initPacket;

                        _applicationSize = (uint)binary.Length;

                        // A system part loaded above keeps priority as the current type; the
                        // application type is used only when it is the only part.
                        if (CurrentPartType == 0) {
                            CurrentPartType = application;
                        }
                    }

                    // Reached when the manifest is valid but none of its parts match the requested
                    // type, for example an application request against a manifest that holds only
                    // a bootloader.
                    if (_systemBinaries == null && _appBinaries == null) {
                        throw new DFUZipStreamTypeNotFoundException();
                    }

                    // When both are loaded, the system image is exposed first and the application
                    // only after SwitchToNextPart.
                    if (_systemBinaries != null) {
                        Data = _systemBinaries;
                        InitPacket = _systemInitPacket;
                    } else {
                        Data = _appBinaries;
                        InitPacket = _appInitPacket;
                    }

                    if (_systemBinaries != null && _appBinaries != null) {
                        Parts = 2;
                    }
                } else {
                    throw new DFUZipStreamInvalidManifestException();
                }
            }
        }

        public byte[] Data { get; private set; }
        public byte[] InitPacket { get; private set; }

        /// <summary>
        /// True only while part 1 of a two-part package is current.
        /// </summary>
        public bool HasNextPart() {
            return CurrentPart < Parts;
        }

        public void SwitchToNextPart() {
            // Does nothing unless part 1 of two is current, so a repeated call or a single-part
            // package leaves Data unchanged.
            if (CurrentPart != 1 || Parts != 2) {
                return;
            }

            CurrentPart = 2;
            CurrentPartType = Constants.FirmwareTypeApplication;
            Data = _appBinaries;
            InitPacket = _appInitPacket;
        }

        /// <summary>
        /// Returns the binary and the init packet; the init packet is null when the manifest names
        /// no dat file.
        /// </summary>
        private static (byte[] binary, byte[] dat) GetContentOf(ManifestFirmwareInfo info, ZipArchive archive) {
            if (!info.Valid) {
                throw new DFUZipStreamInvalidManifestException();
            }

            var binFile = archive.GetEntry(info.BinFile);
            ZipArchiveEntry datFile = null;
            if (info.DatFile != null) {
                datFile = archive.GetEntry(info.DatFile);
            }

            // A dat file that is named but missing from the archive is an error, while an absent
            // dat_file entry is allowed.
            if (binFile == null || info.DatFile != null && datFile == null) {
                throw new DFUZipStreamFileNotFoundException();
            }

            var binContent = ReadToEnd(binFile.Open());
            byte[] datContent = null;
            if (datFile != null) {
                datContent = ReadToEnd(datFile.Open());
            }

            return (binContent, datContent);
        }

        private static string _manifestFile = @"manifest.json";

        /// <summary>
        /// Reads the whole stream into a buffer that doubles when full, then trims it to the bytes
        /// read. A seekable stream is read from position 0 and restored to its earlier position
        /// afterwards.
        /// </summary>
        private static byte[] ReadToEnd(Stream stream) {
            long originalPosition = 0;

            if (stream.CanSeek) {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0) {
                    totalBytesRead += bytesRead;

                    // A full buffer may mean the data ended exactly at its size, so one extra byte
                    // is probed. Only if that byte exists is the buffer doubled and the byte
                    // stored; for example, after 4096 bytes with more present, the buffer grows to
                    // 8192 and 4097 bytes are counted.
                    if (totalBytesRead == readBuffer.Length) {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1) {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                // An exactly full buffer is returned without a copy, for example for a stream of
                // exactly 4096 bytes.
                if (readBuffer.Length == totalBytesRead) {
                    return buffer;
                }

                buffer = new byte[totalBytesRead];
                Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                return buffer;
            } finally {
                if (stream.CanSeek) {
                    stream.Position = originalPosition;
                }
            }
        }
    }

    /// <summary>
    /// Byte sizes of the softdevice, bootloader and application portions; zero means that portion
    /// is absent from the package or the current part.
    /// </summary>
    public class DFUFirmwareSize {
        public uint Softdevice { get; }
        public uint Bootloader { get; }
        public uint Application { get; }

        public DFUFirmwareSize(uint softdevice, uint bootloader, uint application) {
            Softdevice = softdevice;
            Bootloader = bootloader;
            Application = application;
        }
    }
}
