/*
 * Stands in for a box in demo mode. It holds sensors sorted by SortId, reports that it is not
 * connected, that no alarm is set and that the engine is on. It starts or stops updates only on
 * sensors that implement IDemoSensor. DefaultSensors supplies a fixed set of seven sensors with
 * ids 1 to 7 for the constructor.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Logging;
using MvvmCross;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public class FakeSelmeliaBox : ISelmeliaBox
    {
        public List<ISensor> Sensors { get; }
        public Box DataBox { get; }
        public BluetoothBox BluetoothBox { get; }
        /// <summary>
        /// Implemented explicitly, so IsConnected is reachable only through an ISelmeliaBox
        /// reference.
        /// </summary>
        bool ISelmeliaBox.IsConnected => false;

        public bool IsAlarmActivated => false;

        public bool IsConnectedToSensor(SensorTypeOption sensorType)
        {
            return false;
        }

        public static List<ISensor> DefaultSensors()
        {
            var sensors = new List<ISensor>
            {
                new DemoRpmSensor(1),
                new DemoGpsSpeedSensor(2),
                new DemoCoolantTemperatureSensor(3),
                new DemoComponentTemperature(4),
                new DemoOilPressureSensor(5),
                new DemoOilTemperatureSensor(6),
                new DemoGpsCoordinateSensor(7)
            };
            return sensors;
        }

        public FakeSelmeliaBox(List<ISensor> sensors)
        {
            // OrderBy with ToList builds a new list, so later changes to the caller's list do not
            // affect Sensors. Sensors with equal SortId keep their input order.
            Sensors = sensors.OrderBy(s => s.SortId).ToList();
        }

        public void StartSensorUpdates()
        {
            // Sensors that do not implement IDemoSensor are skipped and receive no updates.
            foreach (var sensor in Sensors.OfType<IDemoSensor>())
            {
                sensor.StartSensorUpdates();
            }
        }

        public void StopSensorUpdates()
        {
            foreach (var sensor in Sensors.OfType<IDemoSensor>())
            {
                sensor.StopSensorUpdates();
            }
        }

        public void UpdateSensors()
        {
        }

        public bool IsEngineOn()
        {
            return true;
        }
    }
}
