/*
 * Supplies the fixed set of built-in sensors for BluetoothBoxService: battery and external
 * voltage, one external temperature and one external pressure input, two internal temperatures,
 * the gyro and the accelerometer.
 */
using System.Collections.Generic;
using selmelia.Contracts.Enums;

namespace selmelia.Core.Bluetooth
{
    public partial class BluetoothBoxService
    {
        /// <summary>
        /// The sensors built into every box; they carry no sensor id.
        /// </summary>
        private static IEnumerable<BluetoothSensor> CreateDefaultSensors()
        {
            // A new list with new sensor objects is built on every call, so callers can change
            // them without affecting later calls.
            return new List<BluetoothSensor>
            {
                new BluetoothSensor(SensorTypeOption.VoltageBattery, null),
                new BluetoothSensor(SensorTypeOption.VoltageExternal, null),
                new BluetoothSensor(SensorTypeOption.Temperature1External, null),
                new BluetoothSensor(SensorTypeOption.Pressure1External, null),
                new BluetoothSensor(SensorTypeOption.Temperature1Internal, null),
                new BluetoothSensor(SensorTypeOption.Temperature2Internal, null),
                new BluetoothSensor(SensorTypeOption.GyroInternal, null),
                new BluetoothSensor(SensorTypeOption.AccelerometerInternal, null),
            };
        }
    }
}
