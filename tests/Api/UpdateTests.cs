using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using selmelia.Api;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Tests.Core;
using Xunit;

namespace selmelia.Tests.Api
{
    /// <summary>App update hint and the firmware screen (check against the box's version, download) from the stand-in's data.</summary>
    [Collection("Core")]
    public class UpdateTests
    {
        [Fact]
        public async Task AppUpdateCheck_ShowsHint_WhenServerBuildIsNewer()
        {
            using var api = ApiStandIn.Start(0);
            using var host = CoreTestHost.Start(api.Url);
            api.AppBuild = 2; // the app is build 1

            CoreTestHost.Resolve<IAppUpdateService>().StartCheckAppVersionAndShowUpdateHint();

            await Eventually.True(() => host.Alerts.Shown.Contains(Strings.AppVersionCheckUpdateHintTitle + ": " + Strings.AppVersionCheckUpdateHintMessage));
        }

        // A connected box whose characteristic 1 reports firmware 1.2.0; the DFU screen is opened for it.
        private static async Task<Task<bool>> OpenDfuScreen(CoreTestHost host)
        {
            await host.SetupAsync();
            var ble = new BluetoothLE();
            var box = new Device(Guid.NewGuid(), "Box");
            box.AddService(Guid.NewGuid()).AddCharacteristic(Guid.Parse("00000001-1212-efde-1523-785fef13d122"), CharacteristicPropertyType.Read)
                .Value = new byte[] { 1, 42, 0, 0, 1, 2, 0, 0 };
            // Its DFU service takes the upload's first request and never answers, so the upload stays at its start.
            var dfu = box.AddService(Guid.Parse("0000fe59-0000-1000-8000-00805f9b34fb"));
            dfu.AddCharacteristic(Guid.Parse("8EC90001-F315-4F60-9FB8-838830DAEA50"), CharacteristicPropertyType.Write | CharacteristicPropertyType.Notify);
            dfu.AddCharacteristic(Guid.Parse("8EC90002-F315-4F60-9FB8-838830DAEA50"), CharacteristicPropertyType.WriteWithoutResponse);
            ((Adapter)ble.Adapter).AddDevice(box);
            await ble.Adapter.ConnectToDeviceAsync(box);
            Mvx.IoCProvider.RegisterSingleton<IBluetoothLE>(ble);
            return CoreTestHost.Resolve<IMvxNavigationService>().Navigate<DFUViewModel, string, bool>(box.Id.ToString());
        }

        private static string FirmwareZip(CoreTestHost host) => Path.Combine(host.DataDir, "Firmware", "firmware.zip");

        [Fact]
        public async Task DfuScreen_Closes_WhenBoxHasServerVersion()
        {
            using var api = ApiStandIn.Start(0);
            using var host = CoreTestHost.Start(api.Url);
            api.FirmwareVersion = "v1.2.0";

            await (await OpenDfuScreen(host)).WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Contains(host.Alerts.Shown, s => s.EndsWith(Strings.AlertLatestFirmwareInstalled));
            Assert.False(File.Exists(FirmwareZip(host)));
        }

        [Fact]
        public async Task DfuScreen_DownloadsNewerFirmware_AndStartsUploadFromTheZip()
        {
            using var api = ApiStandIn.Start(0);
            using var host = CoreTestHost.Start(api.Url);
            api.FirmwareVersion = "1.3.0";
            api.Firmware = Package();
            host.Alerts.AnswerLast = message => message.StartsWith(Strings.AlertDownloadVersion);

            _ = await OpenDfuScreen(host);

            var presenter = (MvxConsoleViewPresenter)CoreTestHost.Resolve<IMvxViewPresenter>();
            await Eventually.True(() => presenter.Current is DFUViewModel { PauseVisible: true } dfu && dfu.DFUStateText == Strings.DfuStateStarting);
            Assert.Contains(host.Alerts.Shown, s => s.EndsWith(Strings.AlertDownloadVersion + "1.3.0"));
            using var zip = new FileStream(FirmwareZip(host), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var written = new MemoryStream();
            zip.CopyTo(written);
            Assert.Equal(api.Firmware, written.ToArray());
        }

        private static byte[] Package()
        {
            var package = new MemoryStream();
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                Add(zip, "manifest.json", Encoding.UTF8.GetBytes("{\"manifest\":{\"application\":{\"bin_file\":\"app.bin\",\"dat_file\":\"app.dat\"}}}"));
                Add(zip, "app.bin", new byte[512]);
                Add(zip, "app.dat", new byte[30]);
            }
            return package.ToArray();
        }

        private static void Add(ZipArchive zip, string name, byte[] content)
        {
            using var entry = zip.CreateEntry(name).Open();
            entry.Write(content, 0, content.Length);
        }
    }
}
