using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Force.Crc32;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Tests.Start;
using Xunit;

namespace selmelia.Tests.Api
{
    /// <summary>App update hint; system status and the firmware update (download, Secure DFU upload) opened from it.</summary>
    [Collection("Core")]
    public class UpdateTests
    {
        [Fact]
        public async Task AppUpdateCheck_ShowsHint_WhenServerBuildIsNewer()
        {
            // With the server build at int.MaxValue, any installed build is older, so the hint
            // must appear.
            using var host = StartHost.Start(api => api.AppBuild = int.MaxValue);

            await host.OnboardAsync();

            (await StartHost.Dialog(Strings.AppVersionCheckUpdateHintTitle)).Click(0);
        }

        [Fact]
        public async Task SystemStatus_ShowsVersions_FirmwareUpdate_ClosesWhenLatest_UploadsNewerWithPauseResume()
        {
            // Different byte patterns for the softdevice/bootloader part (300 bytes) and the
            // application (600 bytes), so a swapped or cut upload shows in the final comparison.
            var system = Enumerable.Range(0, 300).Select(i => (byte)(i * 3)).ToArray();
            var image = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
            // The box reports 1.0.20, and the first check below finds no newer firmware, so the
            // leading "v" does not make the versions differ.
            using var host = StartHost.Start(api => { api.FirmwareVersion = "v1.0.20"; api.Firmware = Package(system, image); });
            // While this stays incomplete, the target holds back its answer to the second data
            // object's create, which keeps the upload still long enough to pause it.
            var hold = new TaskCompletionSource<bool>();
            var data = ActAsDfuTarget(host.Box.Device, hold.Task);
            var main = await host.OnboardAsync();
            main.BottomNavigationItemSelectedCommand.Execute("settings");
            (await StartHost.Screen<AppSettings_ViewModel>()).SystemStatusClickCommand.Execute();

            var status = await StartHost.Screen<SystemStatusViewModel>();
            Assert.Equal(StartHost.Resolve<IDeviceService>().Version, status.AppVersion);
            // The box's firmware version is read over BLE, so the test polls until it appears.
            await StartHost.Until(() => status.FirmwareVersion == "1.0.20");

            status.FirmwareUpdateCheckBarClickCommand.Execute(); // the server has the box's version
            (await StartHost.Dialog(Strings.DfuUpdateHintTitle)).Click(0);
            (await StartHost.Dialog(Strings.SelmeliaOne)).Click(0); // latest firmware installed
            Assert.Same(status, await StartHost.Screen<SystemStatusViewModel>());

            // A server version above the box's makes the same click open the DFU screen.
            host.Api.FirmwareVersion = "1.3.0";
            status.FirmwareUpdateCheckBarClickCommand.Execute();
            var dfu = await StartHost.Screen<DFUViewModel>();
            (await StartHost.Dialog(Strings.DfuUpdateHintTitle)).Click(0);
            (await StartHost.Dialog(Strings.Info)).Click(1); // download 1.3.0: yes
            // Pausing only takes effect once the command can execute and bytes of the first part
            // are on their way.
            await StartHost.Until(() => dfu.PauseCommand.CanExecute(null) && dfu.PartProgress > 0);
            dfu.PauseCommand.Execute();
            Assert.True(dfu.ResumeVisible && !dfu.PauseVisible);
            // Releasing the hold lets the target answer the pending create; the paused client must
            // still send nothing more.
            hold.SetResult(true);
            // The delay gives a paused upload time to send more bytes if it wrongly kept going.
            await Task.Delay(300);
            // 256 bytes is one whole data object, the largest size the target reports.
            Assert.Equal(256, data.Count); // paused after the first object of the first part
            dfu.ResumeCommand.Execute();
            (await StartHost.Dialog(Strings.Info)).Click(0); // firmware updated

            Assert.Same(status, await StartHost.Screen<SystemStatusViewModel>());
            await StartHost.Until(() => dfu.DFUStateText == Strings.DfuStateCompleted);
            // received is never cleared, so it holds both parts one after another.
            Assert.Equal(system.Concat(image), data); // softdevice and bootloader, then the application
            // Two parts, and total progress at 1, meaning fully uploaded.
            Assert.Equal((2, 1f), (dfu.TotalParts, dfu.TotalProgress));
        }

        // The box's DFU bootloader: objects of at most 256 bytes, CRC over the object type's bytes of the part so far; drops the
        // link and starts again after a part's last (short) object. It answers the second data object's create once hold ends.
        private static List<byte> ActAsDfuTarget(Device device, Task hold)
        {
            // Secure DFU service; its control point characteristic (write and notify) takes
            // commands and the packet characteristic takes object bytes.
            var service = device.AddService(Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb"));
            var control = service.AddCharacteristic(Guid.Parse("8EC90001-F315-4F60-9FB8-838830DAEA50"), CharacteristicPropertyType.Write | CharacteristicPropertyType.Notify);
            var command = new List<byte>();
            var data = new List<byte>();
            var received = new List<byte>();
            var current = command;
            // Each response is 0x60, the request's op code and status 1, followed by each value as
            // four bytes from BitConverter.
            void Reply(byte op, params uint[] values) => control.Notify(new byte[] { 0x60, op, 1 }.Concat(values.SelectMany(BitConverter.GetBytes)).ToArray());
            control.OnWrite = request =>
            {
                // A request whose second byte is 1 addresses the command (init packet) object;
                // anything else, including one-byte requests, is taken as data.
                var type = request.Length > 1 && request[1] == 1 ? command : data;
                switch (request[0])
                {
                    // Select answers with the maximum object size 256, the bytes of that type held
                    // so far, and their CRC.
                    case 0x06: Reply(0x06, 256, (uint)type.Count, Crc32Algorithm.Compute(type.ToArray())); break;
                    case 0x01:
                        current = type;
                        // Only data creates after the first one in a part wait for hold. After the
                        // hold has ended, ContinueWith replies at once, which is what happens for
                        // the second part.
                        if (type == data && data.Count > 0) hold.ContinueWith(_ => Reply(0x01)); else Reply(0x01);
                        break;
                    // The checksum reply gives the offset and CRC of whatever object type was
                    // created last.
                    case 0x03: Reply(0x03, (uint)current.Count, Crc32Algorithm.Compute(current.ToArray())); break;
                    case 0x04:
                        Reply(0x04);
                        // A data object shorter than 256 ends a part. Example: the 300-byte first
                        // part ends with a 44-byte object, 300 % 256 = 44, so both buffers are
                        // cleared and the link drops, as a bootloader restarting for the next part
                        // would.
                        if (current != data || data.Count % 256 == 0) break;
                        command.Clear();
                        data.Clear();
                        ((Adapter)CrossBluetoothLE.Current.Adapter).LoseConnection(device);
                        break;
                    // Other op codes get a bare success.
                    default: Reply(request[0]); break;
                }
            };
            service.AddCharacteristic(Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50"), CharacteristicPropertyType.WriteWithoutResponse)
                .OnWrite = bytes => { current.AddRange(bytes); if (current == data) received.AddRange(bytes); };
            return received;
        }

        /// <summary>
        /// Builds the firmware zip: a manifest with a softdevice_bootloader part, whose sd_size 200
        /// plus bl_size 100 match the 300 system bytes, and an application part, each with a
        /// 30-byte init packet of zeros. The archive is opened with leaveOpen true, so the stream
        /// is still readable after disposing it, which writes the zip's central directory.
        /// </summary>
        private static byte[] Package(byte[] system, byte[] image)
        {
            var package = new MemoryStream();
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
                foreach (var (name, content) in new[] { ("manifest.json", Encoding.UTF8.GetBytes("{\"manifest\":{\"softdevice_bootloader\":{\"bin_file\":\"sb.bin\",\"dat_file\":\"sb.dat\",\"sd_size\":200,\"bl_size\":100}," +
                             "\"application\":{\"bin_file\":\"app.bin\",\"dat_file\":\"app.dat\"}}}")), ("sb.bin", system), ("sb.dat", new byte[30]), ("app.bin", image), ("app.dat", new byte[30]) })
                {
                    using var entry = zip.CreateEntry(name).Open();
                    entry.Write(content, 0, content.Length);
                }
            return package.ToArray();
        }
    }
}
