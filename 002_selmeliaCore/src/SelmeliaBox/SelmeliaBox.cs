/*
 * Combines a stored Box entity, a BluetoothBox and a list of sensors into one object that answers
 * state questions. IsConnected reads the BLE device state on every call. Per-sensor checks require
 * both the box link and that sensor to be connected. UpdateDataBox swaps the stored entity.
 * UpdateSensors calls ResetSensor on every sensor while the box is disconnected.
 */
using System.Collections.Generic;
using System.Linq;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Data.Entities;

namespace selmelia.Core.SelmeliaBox
{
    public class SelmeliaBox : ISelmeliaBox
    {
        public SelmeliaBox(Box dataBox, List<ISensor> sensors, BluetoothBox bluetoothBox)
        {
            DataBox = dataBox;
            BluetoothBox = bluetoothBox;
            // ToList builds a new list sorted by SortId, so changes to the caller's list do not
            // reach Sensors.
            Sensors = sensors.OrderBy(s => s.SortId).ToList();
        }

        public Box DataBox { get; private set; }

        public BluetoothBox BluetoothBox { get; }

        public List<ISensor> Sensors { get; }

        public bool IsConnected
        {
            get
            {
                // A missing BluetoothBox or device counts as disconnected.
                if (BluetoothBox?.Device == null)
                {
                    return false;
                }

                return BluetoothBox.Device.State == Plugin.BLE.Abstractions.DeviceState.Connected;
            }
        }

        #region CustomProperties

        public bool IsAlarmActivated
        {
            // Reads through DataBox, so a null DataBox throws here.
            get => DataBox.IsAlarmActivated;
        }


        public bool IsConnectedToSensor(selmelia.Contracts.Enums.SensorTypeOption sensorType)
        {
            return IsConnected && Sensors.Any(s => s.SensorType == sensorType && s.IsConnected);
        }

        public bool IsEngineOn()
        {
            // Yields null when no Rpm sensor exists or when that sensor is not an RpmSensor.
            var rpm = Sensors.FirstOrDefault(s => s.SensorType == selmelia.Contracts.Enums.SensorTypeOption.Rpm) as RpmSensor;

            if (rpm != null)
            {
                if (rpm.Value != null)
                {
                    // Only a present reading at or below 0.5 means off: 0.4 gives false, 0.6 gives
                    // true, and a missing sensor or null reading gives true.
                    if (rpm.Value.Value <= 0.5)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        public void UpdateDataBox(Box box)
        {
            // Only the entity reference changes; Sensors and BluetoothBox are kept.
            DataBox = box;
        }

        public void UpdateSensors()
        {
            // While connected this does nothing.
            if (!IsConnected)
            {
                Sensors?.ForEach(s => { s.ResetSensor(); });
            }
        }
    }
}
