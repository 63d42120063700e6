/*
 * Turns the sensor-id blocks of one characteristic into sensor objects. The base class decodes the
 * value in 3-byte blocks through a Characteristic2Converter and returns the available IdSensor
 * entries keyed by sensor type. This class then builds one concrete sensor for each type listed in
 * each entry, and each sensor carries that entry's SensorId.
 */
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.CharacteristicsConverter;
using selmelia.Core.Enums;
using selmelia.Data.Entities;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using selmelia.Contracts.Enums;

namespace selmelia.Core.Bluetooth.Definitions.Characteristics
{
    public class Characteristic2Definition : SensorIdsCharacteristicDefinition
    {
        /// <summary>
        /// Each definition instance gets its own converter, so the availability flags in its
        /// CharacteristicsContent belong to this instance alone.
        /// </summary>
        public Characteristic2Definition() : base(BleCharacteristicOption.Characteristic2,
            new Guid("00000002-1212-efde-1523-785fef13d122"), new Characteristic2Converter(), false)
        {
        }

        public override IEnumerable<ISensor> GetAvailableSensors(ICharacteristic characteristic,
            IEnumerable<SensorConfig> sensorConfigs)
        {
            // sensorConfigs is only handed on to the converter's CheckIds, where it can affect
            // which entries count as available.
            var idSensorDictionary = GetAvailableIdSensorValues(characteristic, sensorConfigs);
            var idSensors = idSensorDictionary.Values.ToList();

            var result = new List<ISensor>();

            foreach (var idSensor in idSensors)
            {
                var sensorId = idSensor.SensorId;

                // One IdSensor can yield several sensors, and all of them share its SensorId.
                foreach (var sensorType in idSensor.Sensors)
                {
                    ISensor sensor;

                    // Each case is a fixed pairing of enum value and class, and some pairs differ
                    // in name. For example, PositionSensor gives GpsCoordinateSensor,
                    // AnalogSignalSensor gives GpsSpeedSensor and PressureSensor gives
                    // ComponentTemperature1Sensor, so follow the table rather than the names when
                    // adding a type.
                    switch (sensorType)
                    {
                        case SensorTypeOption.Rpm:
                            sensor = new RpmSensor(sensorId);
                            break;
                        case SensorTypeOption.OilPressureSensor:
                            sensor = new OilPressure1Sensor(sensorId);
                            break;
                        case SensorTypeOption.OilPressure2Sensor:
                            sensor = new OilPressure2Sensor(sensorId);
                            break;
                        case SensorTypeOption.OilTemperature1Sensor:
                            sensor = new OilTemperature1Sensor(sensorId);
                            break;
                        case SensorTypeOption.OilTemperature2Sensor:
                            sensor = new OilTemperature2Sensor(sensorId);
                            break;
                        case SensorTypeOption.CoolantPressure1Sensor:
                            sensor = new CoolantPressureSensor(sensorId);
                            break;
                        case SensorTypeOption.CoolantTemperatureSensor:
                            sensor = new CoolantTemperature1Sensor(sensorId);
                            break;
                        case SensorTypeOption.CoolantTemperature2Sensor:
                            sensor = new CoolantTemperature2Sensor(sensorId);
                            break;
                        case SensorTypeOption.PositionSensor:
                            sensor = new GpsCoordinateSensor(sensorId);
                            break;
                        case SensorTypeOption.AnalogSignalSensor:
                            sensor = new GpsSpeedSensor(sensorId);
                            break;
                        case SensorTypeOption.PressureSensor:
                            sensor = new ComponentTemperature1Sensor(sensorId);
                            break;
                        case SensorTypeOption.PressureSensor2:
                            sensor = new ComponentTemperature2Sensor(sensorId);
                            break;
                        case SensorTypeOption.Lambda1Sensor:
                            sensor = new Lambda1Sensor(sensorId);
                            break;
                        case SensorTypeOption.Lambda2Sensor:
                            sensor = new Lambda2Sensor(sensorId);
                            break;
                        case SensorTypeOption.HighTempSensor:
                            sensor = new HighTemperature1Sensor(sensorId);
                            break;
                        case SensorTypeOption.HighTempSensor2:
                            sensor = new HighTemperature2Sensor(sensorId);
                            break;
                        default:
                            // A type without a case stops the whole call with an exception rather
                            // than being skipped, so every new sensor type needs a case here.
                            throw new Exception($"Undefined type {sensorType}");
                    }

                    result.Add(sensor);
                }
            }

            // Empty when no block matched an available sensor.
            return result;
        }
    }
}
