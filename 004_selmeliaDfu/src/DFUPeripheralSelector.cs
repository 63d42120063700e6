/*
 * Decides which scanned peripherals qualify for DFU: scans are filtered by the DFU service UUID,
 * and a device is accepted unless its advertised complete local name differs from the requested
 * name.
 */
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;

namespace selmelia.Dfu {
    public class DFUPeripheralSelector : IDFUPeripheralSelectorDelegate {
        public IList<Guid> FilterBy(Guid dfuServiceUUID) {
            return new List<Guid>() {dfuServiceUUID };
        }

        public bool Select(IDevice peripheral, IList<AdvertisementRecord> advertisementData, float RSSI, string name) {
            var record = advertisementData.FirstOrDefault(x => x.Type == AdvertisementRecordType.CompleteLocalName);
            // Accepts when no name was requested or none was advertised; otherwise the advertised
            // bytes are decoded as UTF-8 and compared exactly.
            return name == null || record == null || name == Encoding.UTF8.GetString(record.Data);
        }
    }
}
