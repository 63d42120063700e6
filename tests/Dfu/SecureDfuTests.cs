// Firmware update (Secure DFU) through the BLE stand-in; the test plays the box's DFU bootloader.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Force.Crc32;
using MvvmCross.Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using selmelia.Dfu;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;
using selmelia.Dfu.Types;
using Xunit;

namespace selmelia.Tests.Dfu
{
    /// <summary>
    /// Each xUnit test gets a new instance, so the buffers, counters and completion sources start
    /// fresh per test. The class also serves as the DFU state and progress delegate.
    /// </summary>
    public class SecureDfuTests : IDFUServiceDelegate, IDFUProgressDelegate
    {
        private readonly BluetoothLE _ble = new BluetoothLE();
        private readonly Device _device = new Device(Guid.NewGuid(), "DfuTarg");
        private readonly Characteristic _controlPoint;
        /// <summary>
        /// 1000 bytes are sent as data objects of 256, 256, 256 and 232; the init packet is 30
        /// bytes.
        /// </summary>
        private readonly byte[] _image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
        private readonly byte[] _initPacket = Enumerable.Range(0, 30).Select(i => (byte)i).ToArray();
        /// <summary>
        /// The bytes the target holds for the command (init packet) object and for the data
        /// objects.
        /// </summary>
        private readonly List<byte> _command = new List<byte>(), _data = new List<byte>();
        /// <summary>
        /// The buffer that packet writes go to, set by the last select or create.
        /// </summary>
        private List<byte> _current;
        /// <summary>
        /// Status returned for data creates; 1 is success, and a test sets an error status.
        /// </summary>
        private byte _createDataStatus = 1;
        /// <summary>
        /// Counts command creates, and how many command checksum replies are still to be answered
        /// with a wrong CRC.
        /// </summary>
        private int _commandObjectsCreated, _badCommandCrcs;
        /// <summary>
        /// Set only by the pause test; completed when the next data create arrives.
        /// </summary>
        private TaskCompletionSource<bool> _stalled;
        private readonly List<DFUState> _states = new List<DFUState>();
        private readonly List<int> _progress = new List<int>();
        /// <summary>
        /// RunContinuationsAsynchronously keeps the awaiting test from running inside the DFU
        /// callback that completes these.
        /// </summary>
        private readonly TaskCompletionSource<object> _end = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly TaskCompletionSource<bool> _uploading = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public SecureDfuTests()
        {
            var service = _device.AddService(Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb"));
            _controlPoint = service.AddCharacteristic(Guid.Parse("8EC90001-F315-4F60-9FB8-838830DAEA50"),
                CharacteristicPropertyType.Write | CharacteristicPropertyType.Notify);
            _controlPoint.OnWrite = Answer;
            service.AddCharacteristic(Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50"), CharacteristicPropertyType.WriteWithoutResponse)
                .OnWrite = bytes => _current.AddRange(bytes);
            ((Adapter)_ble.Adapter).AddDevice(_device);
        }

        // The bootloader's side: objects of at most 256 bytes, CRC over all bytes of the object type so far.
        private void Answer(byte[] request)
        {
            switch (request[0])
            {
                case 0x06:
                    // Select switches the packet target too, so bytes sent after it go to the
                    // selected type.
                    _current = request[1] == 1 ? _command : _data;
                    Reply(request[0], 1, 256, (uint)_current.Count, Crc32Algorithm.Compute(_current.ToArray()));
                    break;
                case 0x01:
                    _current = request[1] == 1 ? _command : _data;
                    // Creating a command object discards what was held, so a resumed init packet
                    // is only kept if no create is sent.
                    if (request[1] == 1) { _command.Clear(); _commandObjectsCreated++; }
                    Reply(request[0], request[1] == 2 ? _createDataStatus : (byte)1);
                    if (request[1] == 2) _stalled?.TrySetResult(true);
                    break;
                case 0x03:
                    // For a non-empty command object, 1 is added to the CRC while _badCommandCrcs
                    // is above zero. The post-decrement means a value of 2 spoils the first two
                    // checks, and && skips the decrement for data and empty checks.
                    Reply(request[0], 1, (uint)_current.Count, Crc32Algorithm.Compute(_current.ToArray()) + (_current == _command && _current.Count > 0 && _badCommandCrcs-- > 0 ? 1u : 0));
                    break;
                case 0x04:
                    Reply(request[0], 1);
                    // Once the whole image has been executed the link drops, as a bootloader would
                    // after installing it.
                    if (_current == _data && _data.Count == _image.Length) ((Adapter)_ble.Adapter).LoseConnection(_device);
                    break;
                default:
                    Reply(request[0], 1);
                    break;
            }
        }

        /// <summary>
        /// Response layout: 0x60, the op code, the status, then each value as four bytes from
        /// BitConverter.
        /// </summary>
        private void Reply(byte op, byte status, params uint[] values) =>
            _controlPoint.Notify(new byte[] { 0x60, op, status }.Concat(values.SelectMany(BitConverter.GetBytes)).ToArray());

        /// <summary>
        /// A null manifest leaves manifest.json out; each named file gets 1000 zero bytes. Position
        /// is reset so the reader starts at the beginning.
        /// </summary>
        private static MemoryStream Zip(string manifest, params string[] files)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                if (manifest != null) Write(zip, "manifest.json", Encoding.UTF8.GetBytes(manifest));
                foreach (var file in files) Write(zip, file, new byte[1000]);
            }
            stream.Position = 0;
            return stream;
        }

        private static void Write(ZipArchive zip, string name, byte[] content)
        {
            using var entry = zip.CreateEntry(name).Open();
            entry.Write(content, 0, content.Length);
        }

        private DFUServiceController Start()
        {
            var package = new MemoryStream();
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                Write(zip, "manifest.json", Encoding.UTF8.GetBytes("{\"manifest\":{\"application\":{\"bin_file\":\"app.bin\",\"dat_file\":\"app.dat\"}}}"));
                Write(zip, "app.bin", _image);
                Write(zip, "app.dat", _initPacket);
            }
            package.Position = 0;
            // The package has only an application part, and DFUFirmware with
            // SoftdeviceBootloaderApplication still accepts it as valid.
            var firmware = new DFUFirmware(package, DFUFirmwareType.SoftdeviceBootloaderApplication);
            Assert.True(firmware.Valid);
            return new DFUServiceInitiator(_ble, _device, new NLogLogProvider())
            {
                Delegate = this,
                ProgressDelegate = this,
                PacketReceiptNotificationParameter = 0
            }.With(firmware).Start();
        }

        /// <summary>
        /// Completes with the final DFUState or with the reported DFUError, or fails after 30
        /// seconds.
        /// </summary>
        private async Task<object> End() => await _end.Task.WaitAsync(TimeSpan.FromSeconds(30));

        void IDFUServiceDelegate.DfuStateDidChange(DFUState toState)
        {
            lock (_states) _states.Add(toState);
            // Only Completed and Aborted end the wait here; failures end it through DfuError.
            if (toState == DFUState.Completed || toState == DFUState.Aborted) _end.TrySetResult(toState);
        }

        void IDFUServiceDelegate.DfuError(DFUError? error, string message) => _end.TrySetResult(error);

        void IDFUProgressDelegate.DfuProgressDidChange(int forPart, int outOf, int progress, double currentSpeedBytesPerSecond, double avgSpeedBytesPerSecond)
        {
            lock (_progress) _progress.Add(progress);
            // The first progress report shows that the upload has begun, which the abort and pause
            // tests wait for.
            _uploading.TrySetResult(true);
        }

        [Fact]
        public async Task Package_is_uploaded_with_progress_and_completes()
        {
            Start();

            Assert.Equal(DFUState.Completed, await End());
            Assert.Equal(_image, _data);
            Assert.Equal(100, _progress.Last());
            // Distinct keeps the order in which states first appeared.
            Assert.Equal(new[] { DFUState.Starting, DFUState.Uploading, DFUState.Disconnecting, DFUState.Completed }, _states.Distinct());
        }

        [Fact]
        public async Task Init_packet_is_resumed_from_the_bytes_the_box_holds()
        {
            // With 10 bytes already held, select reports offset 10 and their CRC, so the initiator
            // sends the other 20 without creating a new command object.
            _command.AddRange(_initPacket.Take(10));
            Start();
            Assert.Equal(DFUState.Completed, await End());
            Assert.Equal(_initPacket, _command);
            Assert.Equal(0, _commandObjectsCreated);
        }

        [Fact]
        public async Task Init_packet_is_sent_whole_again_after_each_crc_error()
        {
            // Each wrong CRC makes the initiator create the command object again, which clears it,
            // and resend the whole init packet; the third try passes.
            _badCommandCrcs = 2;
            Start();
            Assert.Equal(DFUState.Completed, await End());
            Assert.Equal(_initPacket, _command);
        }

        [Fact]
        public async Task Abort_during_upload_ends_aborted()
        {
            var controller = Start();
            await _uploading.Task.WaitAsync(TimeSpan.FromSeconds(30));

            await controller.Abort();

            Assert.Equal(DFUState.Aborted, await End());
            // Fewer bytes than the image shows that the abort stopped the upload before its end.
            Assert.True(_data.Count < _image.Length);
        }

        [Fact]
        public async Task Paused_upload_resumes_and_completes()
        {
            var controller = Start();
            await _uploading.Task.WaitAsync(TimeSpan.FromSeconds(30));
            controller.Pause();
            // Waits until the target sees a data create after the pause before resuming.
            _stalled = new TaskCompletionSource<bool>();
            await _stalled.Task.WaitAsync(TimeSpan.FromSeconds(30));

            await controller.Resume();

            Assert.False(controller.Paused);
            Assert.Equal(DFUState.Completed, await End());
        }

        [Fact]
        public async Task Device_error_response_is_reported_as_that_error()
        {
            // Data creates fail with this status; the initiator must report it as
            // RemoteSecureDFUInvalidObject and enter Failed.
            _createDataStatus = 0x05;
            Start();

            Assert.Equal(DFUError.RemoteSecureDFUInvalidObject, await End());
            Assert.Contains(DFUState.Failed, _states);
        }

        [Fact]
        public void Zip_without_manifest_is_not_valid()
        {
            Assert.False(new DFUFirmware(Zip(null, "app.bin", "app.dat"), DFUFirmwareType.SoftdeviceBootloaderApplication).Valid);
        }

        [Fact]
        public void Softdevice_bootloader_part_is_read_before_the_application()
        {
            // sd_size and bl_size give the part sizes; sd_size 900 is read as the softdevice size,
            // and the two entries make two parts.
            var firmware = new DFUFirmware(Zip("{\"manifest\":{\"softdevice_bootloader\":{\"bin_file\":\"sb.bin\",\"sd_size\":900,\"bl_size\":100}," +
                                               "\"application\":{\"bin_file\":\"app.bin\"}}}", "sb.bin", "app.bin"),
                DFUFirmwareType.SoftdeviceBootloaderApplication);

            Assert.Equal(2, firmware.Parts);
            Assert.Equal(900u, firmware.Size.Softdevice);
        }
    }
}
