// Entry points of the DFU library that the app names: the start service and the bootloader selector.
using System;
using System.Collections.Generic;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using selmelia.Dfu.Firmware;
using selmelia.Dfu.Interfaces;

namespace selmelia.Dfu
{
    public interface IDFUStartService
    {
        IDFUServiceDelegate ServiceDelegate { get; set; }
        IDFUProgressDelegate ProgressDelegate { get; set; }
        void StartDFU(IDevice device, DFUFirmware firmware);
    }

    public interface IDFUPeripheralSelectorDelegate
    {
        IList<Guid> FilterBy(Guid dfuServiceUUID);
        bool Select(IDevice peripheral, IList<AdvertisementRecord> advertisementData, float RSSI, string name);
    }
}
