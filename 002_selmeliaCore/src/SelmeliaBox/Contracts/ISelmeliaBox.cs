/*
 * Represents one box with its sensors, stored entity and Bluetooth link, and reports whether it is
 * connected, alarm-activated, linked to a sensor type or has its engine on.
 */
using System.Collections.Generic;
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Data.Entities;

namespace selmelia.Core.SelmeliaBox.Contracts
{
    public interface ISelmeliaBox
    {
        List<ISensor> Sensors { get; }

        Box DataBox { get; }

        BluetoothBox BluetoothBox { get; }

        bool IsConnected { get; }

        bool IsAlarmActivated { get; }

        void UpdateSensors();
        bool IsConnectedToSensor(SensorTypeOption sensorType);

        bool IsEngineOn();
    }
}
